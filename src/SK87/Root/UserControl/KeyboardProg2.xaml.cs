using System.Windows.Controls;

namespace RenraDex.Keyboard.SK87
{
    public partial class KeyboardProg2 : Page
    {
        public KeyboardProg2()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
