using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class PG_ME_SINGLE : Page
    {
        public PG_ME_SINGLE()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
