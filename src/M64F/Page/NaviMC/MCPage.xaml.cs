using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class MCPage : Page
    {
        public MCPage()
        {
            InitializeComponent();
            DataContext = MixCircleViewModel.Instance;
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
