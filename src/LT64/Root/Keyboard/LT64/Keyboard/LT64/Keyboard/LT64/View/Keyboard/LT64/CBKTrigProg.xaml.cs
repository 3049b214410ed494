using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class CBKTrigProgPage : Page
    {
        public CBKTrigProgPage()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdTrig);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
