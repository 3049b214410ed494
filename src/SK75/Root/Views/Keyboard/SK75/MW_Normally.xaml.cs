using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_NormallyViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_NormallyView : Page
    {
        public MW_NormallyView()
        {
            InitializeComponent();
            DataContext = MW_NormallyViewModel.Instance;
            Loaded += (s, e) => MW_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
