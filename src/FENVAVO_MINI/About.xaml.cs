/*
 * Code-behind for a page whose bindings resolve against the shared NavigationViewModel instance,
 * assigned as its data context once the XAML loads.
 */
namespace RenraDex.Keyboard.FENVAVO_MINI {
    public partial class About : System.Windows.Controls.Page {
        public About() {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        }
    }
}
