using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_BreathView : Page
    {
        public MixButtom_BreathView()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
