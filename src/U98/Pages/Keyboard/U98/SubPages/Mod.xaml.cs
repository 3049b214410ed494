using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// FullKeyProg Frame: Keyboard/U98/SubPages/Mod.xaml.
    /// </summary>
    public partial class ModSubPage : Page
    {
        public ModSubPage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
