using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class GD64S_MixTopPage : Page
    {
        public GD64S_MixTopPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
