using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixButtom Frame: KeyboardCtrl_U98/MB_Eq.xaml.
    /// </summary>
    public partial class MB_EqPage : Page
    {
        public MB_EqPage()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
