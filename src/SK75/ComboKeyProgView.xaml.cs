/*
 * Code-behind for the combo-key page: it binds the page to the ComboKeyProgViewModel singleton and
 * hands the gdKB element to its load command, so the view model can work with the keyboard grid.
 */
using System.Windows.Controls;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for ComboKeyProgView.xaml
    /// </summary>
    public partial class ComboKeyProgView : Page
    {
        public ComboKeyProgView()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKB);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }
    }
}
