using System.Windows.Controls;

namespace RenraDex.Keyboard.SK61
{
    public partial class FullKeyLayerPage : Page
    {
        public FullKeyLayerPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
