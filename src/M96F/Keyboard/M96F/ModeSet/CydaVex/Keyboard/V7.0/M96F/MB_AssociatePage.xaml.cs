using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_AssociatePage : Page
    {
        public MB_AssociatePage()
        {
            InitializeComponent();
            DataContext = MB_AssociateViewModel.Instance;
            Loaded += (s, e) => MB_AssociateViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_AssociateViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
