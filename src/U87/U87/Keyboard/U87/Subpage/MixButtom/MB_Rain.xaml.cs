using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Backlight effect (MixButtom Frame: Define.MB_RainPage).
    /// </summary>
    public partial class MB_RainPage : Page
    {
        public MB_RainPage()
        {
            InitializeComponent();
            DataContext = MB_RainViewModel.Instance;
            Loaded += (s, e) => MB_RainViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RainViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
