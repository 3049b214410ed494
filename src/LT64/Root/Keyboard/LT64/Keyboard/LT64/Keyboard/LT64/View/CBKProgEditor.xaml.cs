using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class CBKProgEditorPage : Page
    {
        public CBKProgEditorPage()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
