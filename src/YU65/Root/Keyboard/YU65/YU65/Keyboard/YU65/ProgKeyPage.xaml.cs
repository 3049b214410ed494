using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class ProgKeyPage : Page
    {
        public ProgKeyPage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
