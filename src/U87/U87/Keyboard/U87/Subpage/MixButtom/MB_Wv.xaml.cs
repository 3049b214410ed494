using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Backlight effect (MixButtom Frame: Define.MB_WvPage).
    /// </summary>
    public partial class MB_WvPage : Page
    {
        public MB_WvPage()
        {
            InitializeComponent();
            DataContext = MB_WvViewModel.Instance;
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
