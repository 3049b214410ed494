using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_StarPage : Page
    {
        public MB_StarPage()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
