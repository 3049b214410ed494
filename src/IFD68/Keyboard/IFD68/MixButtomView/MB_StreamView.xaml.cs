using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MB_StreamView : Page
    {
        public MB_StreamView()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
