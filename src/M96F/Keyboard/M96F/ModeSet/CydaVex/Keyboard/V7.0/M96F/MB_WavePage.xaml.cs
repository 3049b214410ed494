using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_WavePage : Page
    {
        public MB_WavePage()
        {
            InitializeComponent();
            DataContext = MB_WaveViewModel.Instance;
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
