using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Ripple : Page
    {
        public MixButtom_Ripple()
        {
            InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
