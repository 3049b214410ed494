using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Ring airflow gradient (Page/Keyboard/Mon65/MC/MC_ApmGradient.xaml under the ring page).
    /// </summary>
    public partial class MC_ApmGradientView : Page
    {
        public MC_ApmGradientView()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
