using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class KeyLayerModeView : Page
    {
        public KeyLayerModeView()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
