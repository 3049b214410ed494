using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MB_WindView : Page
    {
        public MB_WindView()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
