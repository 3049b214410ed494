using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Backlight effects (NaviPage MIX_BUTTOM; its Uri is a hidden string).
    /// </summary>
    public partial class MixButtomPage : Page
    {
        public MixButtomPage()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
