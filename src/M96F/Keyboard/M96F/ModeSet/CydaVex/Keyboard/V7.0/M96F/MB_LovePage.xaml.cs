using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_LovePage : Page
    {
        public MB_LovePage()
        {
            InitializeComponent();
            DataContext = MB_LoveViewModel.Instance;
            Loaded += (s, e) => MB_LoveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LoveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
