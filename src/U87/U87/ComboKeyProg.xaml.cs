using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Combo keys (NaviPage Frame: U87/ComboKeyProg.xaml).
    /// </summary>
    public partial class ComboKeyProgPage : Page
    {
        public ComboKeyProgPage()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(gdKeys);
        }
    }
}
