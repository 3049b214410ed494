using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class KeyLayerMode : Page
    {
        public KeyLayerMode()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
