using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_MobaPage : Page
    {
        public MB_MobaPage()
        {
            InitializeComponent();
            DataContext = MB_MobaViewModel.Instance;
            Loaded += (s, e) => MB_MobaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_MobaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
