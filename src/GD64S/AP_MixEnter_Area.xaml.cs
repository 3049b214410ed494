using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class AP_MixEnter_AreaPage : Page
    {
        public AP_MixEnter_AreaPage()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
