using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Breath : Page
    {
        public MixButtom_Breath()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
