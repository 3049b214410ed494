using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MB_EqView : Page
    {
        public MB_EqView()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
