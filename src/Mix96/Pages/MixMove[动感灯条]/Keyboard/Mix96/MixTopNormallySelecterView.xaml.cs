using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class MixTopNormallySelecterView : Page
    {
        public MixTopNormallySelecterView()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
