using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class CBKEditorPage : Page
    {
        public CBKEditorPage()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
