using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Mon65's backlight page (RenraDex/Keyboard/Mon65/MixButtom.xaml from the NaviPage): one button per effect, the effect page in its Frame.
    /// </summary>
    public partial class MixButtomView : Page
    {
        public MixButtomView()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
