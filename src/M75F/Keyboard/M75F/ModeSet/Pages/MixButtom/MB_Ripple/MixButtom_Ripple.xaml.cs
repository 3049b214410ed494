using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_RippleView : Page
    {
        public MixButtom_RippleView()
        {
            InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
