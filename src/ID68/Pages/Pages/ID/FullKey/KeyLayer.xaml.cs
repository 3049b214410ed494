using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class FullKey_KeyLayerPage : Page
    {
        public FullKey_KeyLayerPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
