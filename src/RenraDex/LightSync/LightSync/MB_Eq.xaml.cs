using System.Windows.Controls;

namespace RenraDex.LightSync
{
    public partial class MB_Eq : Page
    {
        public MB_Eq()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
