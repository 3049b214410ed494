using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class MixTop_ColorPanel : Page
    {
        public MixTop_ColorPanel()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
