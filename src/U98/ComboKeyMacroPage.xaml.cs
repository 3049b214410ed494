using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// ComboKeyProgPage Frame: /Keyboard/U98/ComboKeyMacroPage.xaml.
    /// </summary>
    public partial class ComboKeyMacroPage : Page
    {
        public ComboKeyMacroPage()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
