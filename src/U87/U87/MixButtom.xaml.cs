using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Backlight effects (NaviPage Frame: U87/MixButtom.xaml); its Frame hosts the Define.MB_* pages.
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
