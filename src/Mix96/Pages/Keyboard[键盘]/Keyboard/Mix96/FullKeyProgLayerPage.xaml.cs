using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class FullKeyProgLayerPage : Page
    {
        public FullKeyProgLayerPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
