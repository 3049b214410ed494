using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class CBKMediaView : Page
    {
        public CBKMediaView()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
