using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro17
{
    public partial class MixTopNormallyPage : Page
    {
        public MixTopNormallyPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
