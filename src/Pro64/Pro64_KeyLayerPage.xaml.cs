using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_KeyLayerPage : Page
    {
        public Pro64_KeyLayerPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
