using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// U98's top page (Keyboard/U98/NaviPage.xaml, where MainWindowViewModel opens it).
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
