using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class CBKTrigMode : Page
    {
        public CBKTrigMode()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
