using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class MixKeyFuncList : Page
    {
        public MixKeyFuncList()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
