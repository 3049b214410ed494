using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_EqPage : Page
    {
        public MB_EqPage()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
