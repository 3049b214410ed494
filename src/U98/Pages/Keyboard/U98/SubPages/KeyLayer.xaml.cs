using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// FullKeyProg Frame: Keyboard/U98/SubPages/KeyLayer.xaml.
    /// </summary>
    public partial class KeyLayerSubPage : Page
    {
        public KeyLayerSubPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
