using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_RotateViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_RotateView : Page
    {
        public MW_RotateView()
        {
            InitializeComponent();
            DataContext = MW_RotateViewModel.Instance;
            Loaded += (s, e) => MW_RotateViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_RotateViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
