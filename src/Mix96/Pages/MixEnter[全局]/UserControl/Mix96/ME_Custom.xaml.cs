using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class ME_CustomPage : Page
    {
        public ME_CustomPage()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
