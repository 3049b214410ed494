using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MM_PicView : Page
    {
        public MM_PicView()
        {
            InitializeComponent();
            DataContext = MixMonitorViewModel.Instance;
            Loaded += (s, e) => MixMonitorViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixMonitorViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
