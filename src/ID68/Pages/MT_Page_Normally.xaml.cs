using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class MT_Page_Normally : Page
    {
        public MT_Page_Normally()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
