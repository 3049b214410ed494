using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_GradientViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_GradientView : Page
    {
        public MW_GradientView()
        {
            InitializeComponent();
            DataContext = MW_GradientViewModel.Instance;
            Loaded += (s, e) => MW_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
