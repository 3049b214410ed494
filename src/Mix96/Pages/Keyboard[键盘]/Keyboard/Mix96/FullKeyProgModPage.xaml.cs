using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class FullKeyProgModPage : Page
    {
        public FullKeyProgModPage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
