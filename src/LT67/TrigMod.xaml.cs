using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class CBKModView : Page
    {
        public CBKModView()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
