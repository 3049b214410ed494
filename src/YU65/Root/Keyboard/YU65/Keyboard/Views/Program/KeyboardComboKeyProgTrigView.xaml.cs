using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class CBKTrigView : Page
    {
        public CBKTrigView()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
