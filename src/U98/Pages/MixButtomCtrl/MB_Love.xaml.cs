using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixButtom Frame: MixButtomCtrl/MB_Love.xaml.
    /// </summary>
    public partial class MB_LovePage : Page
    {
        public MB_LovePage()
        {
            InitializeComponent();
            DataContext = MB_LoveViewModel.Instance;
            Loaded += (s, e) => MB_LoveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LoveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
