using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_AssociateView : Page
    {
        public MixButtom_AssociateView()
        {
            InitializeComponent();
            DataContext = MB_AssociateViewModel.Instance;
            Loaded += (s, e) => MB_AssociateViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_AssociateViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
