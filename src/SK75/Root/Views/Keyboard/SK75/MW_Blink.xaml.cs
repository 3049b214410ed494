using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Wheel effect page of MW_BlinkViewModel, at the absolute Uri MixWheelViewModel sets.
    /// </summary>
    public partial class MW_BlinkView : Page
    {
        public MW_BlinkView()
        {
            InitializeComponent();
            DataContext = MW_BlinkViewModel.Instance;
            Loaded += (s, e) => MW_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
