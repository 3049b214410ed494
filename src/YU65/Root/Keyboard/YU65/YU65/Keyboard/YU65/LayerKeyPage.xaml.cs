using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class LayerKeyPage : Page
    {
        public LayerKeyPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
