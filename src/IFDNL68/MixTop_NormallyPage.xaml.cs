using System.Windows.Controls;

namespace RenraDex.Keyboard.IFDNL68
{
    public partial class MixTop_NormallyPage : Page
    {
        public MixTop_NormallyPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
