using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class MixTopNormallyView : Page
    {
        public MixTopNormallyView()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
