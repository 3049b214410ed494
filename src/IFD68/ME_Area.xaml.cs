using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class ME_AreaPage : Page
    {
        public ME_AreaPage()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
