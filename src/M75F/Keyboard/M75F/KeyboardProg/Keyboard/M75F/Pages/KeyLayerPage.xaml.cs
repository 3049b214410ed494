using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class KeyLayerPageView : Page
    {
        public KeyLayerPageView()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
