using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Key remapping (NaviPage Frame: U87/FullKeyProg.xaml); the key cells of U87's key table (KeyList.keyStr).
    /// </summary>
    public partial class FullKeyProgPage : Page
    {
        public FullKeyProgPage()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(gdKeys);
        }
    }
}
