using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// ComboKeyProgPage Frame: /Keyboard/U98/ComboKeyModPage.xaml.
    /// </summary>
    public partial class ComboKeyModPage : Page
    {
        public ComboKeyModPage()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
