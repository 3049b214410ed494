using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's circle effects: a button per effect, the effect page in the frame, the circle sync switch.
    /// </summary>
    public partial class Circle_Page : Page
    {
        public Circle_Page()
        {
            InitializeComponent();
            DataContext = MixCircleViewModel.Instance;
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
