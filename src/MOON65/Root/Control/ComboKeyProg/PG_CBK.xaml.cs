using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class PG_CBK : Page
    {
        public PG_CBK()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
