using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Normally : Page
    {
        public MixButtom_Normally()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
