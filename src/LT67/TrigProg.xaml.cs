using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class CBKProgView : Page
    {
        public CBKProgView()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdTrig);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
