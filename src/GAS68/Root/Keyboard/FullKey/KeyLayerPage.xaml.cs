using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class KeyLayerPage : Page
    {
        public KeyLayerPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
