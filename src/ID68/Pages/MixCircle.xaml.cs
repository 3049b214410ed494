using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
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
