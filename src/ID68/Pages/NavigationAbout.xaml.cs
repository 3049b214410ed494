using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class NavigationAboutPage : Page
    {
        public NavigationAboutPage()
        {
            InitializeComponent();
            DataContext = AboutViewModel.Instance;
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
