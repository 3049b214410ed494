using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class KeyLayerModePage : Page
    {
        public KeyLayerModePage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
