using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class NP_KeyboardPage : Page
    {
        public NP_KeyboardPage()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
