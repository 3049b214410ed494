using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MB_NormallyView : Page
    {
        public MB_NormallyView()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
