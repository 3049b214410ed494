using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class CBKProgView : Page
    {
        public CBKProgView()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
