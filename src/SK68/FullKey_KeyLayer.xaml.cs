using System.Windows.Controls;

namespace RenraDex.Keyboard.SK68
{
    public partial class FullKey_KeyLayer : Page
    {
        public FullKey_KeyLayer()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
