using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public partial class ProgModeView : Page
    {
        public ProgModeView()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
