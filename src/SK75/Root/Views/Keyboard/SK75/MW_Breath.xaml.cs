using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_BreathViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_BreathView : Page
    {
        public MW_BreathView()
        {
            InitializeComponent();
            DataContext = MW_BreathViewModel.Instance;
            Loaded += (s, e) => MW_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
