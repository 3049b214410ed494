using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public partial class GD64SE_ME_Custom : Page
    {
        public GD64SE_ME_Custom()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
