using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class ME_SingleView : Page
    {
        public ME_SingleView()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
