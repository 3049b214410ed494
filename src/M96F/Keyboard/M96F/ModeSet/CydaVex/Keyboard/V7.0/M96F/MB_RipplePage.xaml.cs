using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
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
