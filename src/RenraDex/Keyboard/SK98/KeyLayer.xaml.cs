using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    public partial class KeyLayer : Page
    {
        public KeyLayer()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
