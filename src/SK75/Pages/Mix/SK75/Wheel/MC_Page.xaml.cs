using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's wheel effects: a button per effect, the effect page in the frame, the wheel sync and modes.
    /// </summary>
    public partial class MC_Page : Page
    {
        public MC_Page()
        {
            InitializeComponent();
            DataContext = MixWheelViewModel.Instance;
            Loaded += (s, e) => MixWheelViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixWheelViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
