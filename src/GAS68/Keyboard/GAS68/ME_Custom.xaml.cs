using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class ME_CustomView : Page
    {
        public ME_CustomView()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
