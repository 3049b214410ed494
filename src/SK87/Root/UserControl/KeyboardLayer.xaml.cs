using System.Windows.Controls;

namespace RenraDex.Keyboard.SK87
{
    public partial class KeyboardLayer : Page
    {
        public KeyboardLayer()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
