using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class ProgModePageView : Page
    {
        public ProgModePageView()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
