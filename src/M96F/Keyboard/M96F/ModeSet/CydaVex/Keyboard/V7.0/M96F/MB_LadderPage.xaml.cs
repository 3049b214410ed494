using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_LadderPage : Page
    {
        public MB_LadderPage()
        {
            InitializeComponent();
            DataContext = MB_LadderViewModel.Instance;
            Loaded += (s, e) => MB_LadderViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LadderViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
