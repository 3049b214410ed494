using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixButtom Frame: KeyboardCtrl_U98/MB_Ripple.xaml.
    /// </summary>
    public partial class MB_RipplePage : Page
    {
        public MB_RipplePage()
        {
            InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
