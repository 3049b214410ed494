using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class PG_ME_CUSTOM : Page
    {
        public PG_ME_CUSTOM()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
