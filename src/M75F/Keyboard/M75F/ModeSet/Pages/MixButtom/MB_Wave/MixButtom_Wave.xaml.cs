using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_WaveView : Page
    {
        public MixButtom_WaveView()
        {
            InitializeComponent();
            DataContext = MB_WaveViewModel.Instance;
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
