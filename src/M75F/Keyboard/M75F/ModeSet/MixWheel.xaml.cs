using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixWheelView : Page
    {
        public MixWheelView()
        {
            InitializeComponent();
            DataContext = MixWheelViewModel.Instance;
            Loaded += (s, e) => MixWheelViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixWheelViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
