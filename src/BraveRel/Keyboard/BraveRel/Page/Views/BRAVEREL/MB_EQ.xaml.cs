using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_EQPage : Page
    {
        public MB_EQPage()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
