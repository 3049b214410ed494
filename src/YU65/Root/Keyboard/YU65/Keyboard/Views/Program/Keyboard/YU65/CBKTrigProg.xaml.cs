using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class CBKTrigProg : Page
    {
        public CBKTrigProg()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
