using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class KeyProgMain : Page
    {
        public KeyProgMain()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
