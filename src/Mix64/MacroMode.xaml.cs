using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class MacroMode : Page
    {
        public MacroMode()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
