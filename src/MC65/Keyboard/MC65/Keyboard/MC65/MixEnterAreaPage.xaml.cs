using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class MixEnterAreaPage : Page
    {
        public MixEnterAreaPage()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
