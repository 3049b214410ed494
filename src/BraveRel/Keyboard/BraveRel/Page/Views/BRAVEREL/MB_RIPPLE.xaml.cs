using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_RIPPLEPage : Page
    {
        public MB_RIPPLEPage()
        {
            InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
