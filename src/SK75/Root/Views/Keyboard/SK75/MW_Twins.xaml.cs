using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_TwinsViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_TwinsView : Page
    {
        public MW_TwinsView()
        {
            InitializeComponent();
            DataContext = MW_TwinsViewModel.Instance;
            Loaded += (s, e) => MW_TwinsViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_TwinsViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
