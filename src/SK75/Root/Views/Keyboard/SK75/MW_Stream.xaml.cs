using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_StreamViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_StreamView : Page
    {
        public MW_StreamView()
        {
            InitializeComponent();
            DataContext = MW_StreamViewModel.Instance;
            Loaded += (s, e) => MW_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
