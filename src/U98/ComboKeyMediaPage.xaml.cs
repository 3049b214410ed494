using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// ComboKeyProgPage Frame: /Keyboard/U98/ComboKeyMediaPage.xaml.
    /// </summary>
    public partial class ComboKeyMediaPage : Page
    {
        public ComboKeyMediaPage()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
