using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class CBKProgPage : Page
    {
        public CBKProgPage()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
