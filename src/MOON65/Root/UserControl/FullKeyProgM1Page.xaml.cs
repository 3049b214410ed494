using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class FullKeyProgM1Page : Page
    {
        public FullKeyProgM1Page()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
