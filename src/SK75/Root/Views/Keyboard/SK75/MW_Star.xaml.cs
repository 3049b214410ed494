using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_StarViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_StarView : Page
    {
        public MW_StarView()
        {
            InitializeComponent();
            DataContext = MW_StarViewModel.Instance;
            Loaded += (s, e) => MW_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
