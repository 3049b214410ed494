using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public partial class ME_BreathPage : Page
    {
        public ME_BreathPage()
        {
            InitializeComponent();
            DataContext = ME_BreathViewModel.Instance;
            Loaded += (s, e) => ME_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
