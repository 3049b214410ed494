using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixButtom Frame: KeyboardCtrl_U98/MB_Rain.xaml.
    /// </summary>
    public partial class MB_RainPage : Page
    {
        public MB_RainPage()
        {
            InitializeComponent();
            DataContext = MB_RainViewModel.Instance;
            Loaded += (s, e) => MB_RainViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RainViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
