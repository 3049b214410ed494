using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    public partial class KeyProg : Page
    {
        public KeyProg()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
