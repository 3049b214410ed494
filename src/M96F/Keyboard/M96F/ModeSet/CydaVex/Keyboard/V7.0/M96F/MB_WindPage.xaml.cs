using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_WindPage : Page
    {
        public MB_WindPage()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
