using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MixTopNormalPage : Page
    {
        public MixTopNormalPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
