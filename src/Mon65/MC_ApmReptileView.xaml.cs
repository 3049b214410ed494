using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Ring crawl effect (Page/Keyboard/Mon65/MC/MC_Reptile.xaml under the ring page).
    /// </summary>
    public partial class MC_ApmReptileView : Page
    {
        public MC_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
