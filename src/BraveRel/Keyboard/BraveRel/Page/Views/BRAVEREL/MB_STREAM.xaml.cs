using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_STREAMPage : Page
    {
        public MB_STREAMPage()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
