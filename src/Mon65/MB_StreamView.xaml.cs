using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Backlight stream effect (Keyboard/Mon65/MB_StreamPage.xaml under the backlight page).
    /// </summary>
    public partial class MB_StreamView : Page
    {
        public MB_StreamView()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
