using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Ring airflow stream (Page/Keyboard/Mon65/MC/MC_ApmStream.xaml under the ring page).
    /// </summary>
    public partial class MC_ApmStreamView : Page
    {
        public MC_ApmStreamView()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
