using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Circle effect page of MC_BreathViewModel, in Circle_Page's frame.
    /// </summary>
    public partial class MixCircle_BreathView : Page
    {
        public MixCircle_BreathView()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
