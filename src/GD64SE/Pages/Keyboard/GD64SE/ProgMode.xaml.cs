using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public partial class ProgModePage : Page
    {
        public ProgModePage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
