using System.Windows.Controls;

namespace RenraDex.Keyboard.SK61
{
    public partial class FullKeyModPage : Page
    {
        public FullKeyModPage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
