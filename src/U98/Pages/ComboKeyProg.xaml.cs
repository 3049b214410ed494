using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Combo keys (NaviPage COMBO_KEY_PROG; its Uri is a hidden string).
    /// </summary>
    public partial class ComboKeyProgHostPage : Page
    {
        public ComboKeyProgHostPage()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(gdKeys);
        }
    }
}
