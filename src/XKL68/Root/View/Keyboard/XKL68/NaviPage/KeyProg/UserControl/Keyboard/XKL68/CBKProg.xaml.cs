using System.Windows.Controls;

namespace RenraDex.Keyboard.XKL68
{
    public partial class CBKProg : Page
    {
        public CBKProg()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
