using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class AP_MixEnter_ProgPage : Page
    {
        public AP_MixEnter_ProgPage()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
