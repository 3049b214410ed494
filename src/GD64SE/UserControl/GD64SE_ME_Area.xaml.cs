using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public partial class GD64SE_ME_Area : Page
    {
        public GD64SE_ME_Area()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
