using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class CBKTrigProg : Page
    {
        public CBKTrigProg()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdMask);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
