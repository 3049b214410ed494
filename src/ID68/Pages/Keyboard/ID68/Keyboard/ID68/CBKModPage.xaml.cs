using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class CBKModPage : Page
    {
        public CBKModPage()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
