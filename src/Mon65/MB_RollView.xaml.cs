using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Backlight roll effect (Keyboard/Mon65/MB_RollPage.xaml under the backlight page).
    /// </summary>
    public partial class MB_RollView : Page
    {
        public MB_RollView()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
