using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class MB_WaveView : Page
    {
        public MB_WaveView()
        {
            InitializeComponent();
            DataContext = MB_WaveViewModel.Instance;
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
