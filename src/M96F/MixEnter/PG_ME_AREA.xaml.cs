using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class PG_ME_AREA : Page
    {
        public PG_ME_AREA()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
