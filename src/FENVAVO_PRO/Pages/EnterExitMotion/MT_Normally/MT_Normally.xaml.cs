using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MT_Normally : Page
    {
        public MT_Normally()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
