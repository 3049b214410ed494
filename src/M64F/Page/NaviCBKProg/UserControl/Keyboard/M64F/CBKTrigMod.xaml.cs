using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class CBKTrigMod : Page
    {
        public CBKTrigMod()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
