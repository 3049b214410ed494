using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro21
{
    public partial class ME_ProgPage : Page
    {
        public ME_ProgPage()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
