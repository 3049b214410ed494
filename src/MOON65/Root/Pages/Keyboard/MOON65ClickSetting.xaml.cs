using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MOON65ClickSetting : Page
    {
        public MOON65ClickSetting()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
