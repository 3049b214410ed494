using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class ModModePageView : Page
    {
        public ModModePageView()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
