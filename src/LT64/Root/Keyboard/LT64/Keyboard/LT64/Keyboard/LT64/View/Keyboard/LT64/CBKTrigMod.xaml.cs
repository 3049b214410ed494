using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class CBKTrigModPage : Page
    {
        public CBKTrigModPage()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
