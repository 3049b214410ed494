using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MixCircleView : Page
    {
        public MixCircleView()
        {
            InitializeComponent();
            DataContext = MixCircleViewModel.Instance;
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
