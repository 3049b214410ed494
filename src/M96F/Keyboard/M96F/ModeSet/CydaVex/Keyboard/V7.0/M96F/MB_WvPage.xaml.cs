using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_WvPage : Page
    {
        public MB_WvPage()
        {
            InitializeComponent();
            DataContext = MB_WvViewModel.Instance;
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
