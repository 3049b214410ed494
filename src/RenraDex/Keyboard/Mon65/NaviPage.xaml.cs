using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Mon65's top page (Keyboard/Mon65/NaviPage.xaml, where MainWindowViewModel opens it).
    /// </summary>
    public partial class NaviPage : Page
    {
        public NaviPage()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
