using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Key programming (NaviPage KEY_PROG; its Uri is a hidden string).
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
