using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro21
{
    public partial class KeyLayerSetPage : Page
    {
        public KeyLayerSetPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
