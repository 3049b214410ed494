using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class MixTop_NormallyView : Page
    {
        public MixTop_NormallyView()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
