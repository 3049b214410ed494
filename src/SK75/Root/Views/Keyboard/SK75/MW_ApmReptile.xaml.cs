using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_ApmReptileViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_ApmReptileView : Page
    {
        public MW_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MW_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MW_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
