using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class KeyLayerView : Page
    {
        public KeyLayerView()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
