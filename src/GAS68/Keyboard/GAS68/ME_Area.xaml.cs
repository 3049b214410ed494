using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class ME_AreaView : Page
    {
        public ME_AreaView()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
