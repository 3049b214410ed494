using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class KeyPROGPage : Page
    {
        public KeyPROGPage()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
