using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Settings (NaviPage Frame: U87/Settings.xaml): the device settings NavigationViewModel holds; it is the top page's view model, so this page runs no Loaded/Unloaded of its own.
    /// </summary>
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
        }
    }
}
