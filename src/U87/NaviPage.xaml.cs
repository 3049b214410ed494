using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// U87's top page (Keyboard/U87/NaviPage.xaml, where MainWindowViewModel opens it); its Frame hosts U87/*.xaml.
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
