using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// FullKeyProg Frame: Keyboard/U98/SubPages/Prog.xaml.
    /// </summary>
    public partial class ProgSubPage : Page
    {
        public ProgSubPage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
