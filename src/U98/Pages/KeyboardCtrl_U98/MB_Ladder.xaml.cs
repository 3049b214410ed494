using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixButtom Frame: KeyboardCtrl_U98/MB_Ladder.xaml.
    /// </summary>
    public partial class MB_LadderPage : Page
    {
        public MB_LadderPage()
        {
            InitializeComponent();
            DataContext = MB_LadderViewModel.Instance;
            Loaded += (s, e) => MB_LadderViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LadderViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
