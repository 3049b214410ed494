using System.Windows.Controls;

namespace RenraDex.Keyboard.XKL68
{
    public partial class CBKMod : Page
    {
        public CBKMod()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
