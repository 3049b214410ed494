using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Light-strip effects (NaviPage Frame: U87/MixCircle.xaml).
    /// </summary>
    public partial class MixCirclePage : Page
    {
        public MixCirclePage()
        {
            InitializeComponent();
            DataContext = MixCircleViewModel.Instance;
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
