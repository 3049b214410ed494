using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MT_NormallySetting : Page
    {
        public MT_NormallySetting()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
