using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class KeyMEDIAPage : Page
    {
        public KeyMEDIAPage()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
