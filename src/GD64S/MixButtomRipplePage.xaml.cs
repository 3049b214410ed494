using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomRipplePage : Page
    {
        public MixButtomRipplePage()
        {
            InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
