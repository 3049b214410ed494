using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's backlight effects: a button per effect, the effect page in the frame; SUB_CLOSE and SUB_CLOSE_OVER close it.
    /// </summary>
    public partial class MB_Page : Page
    {
        public MB_Page()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
