using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class KeyMODPage : Page
    {
        public KeyMODPage()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
