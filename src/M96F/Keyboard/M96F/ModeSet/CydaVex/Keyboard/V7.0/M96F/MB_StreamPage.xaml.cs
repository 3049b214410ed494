using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_StreamPage : Page
    {
        public MB_StreamPage()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
