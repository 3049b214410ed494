using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MB_BumpView : Page
    {
        public MB_BumpView()
        {
            InitializeComponent();
            DataContext = MB_BumpViewModel.Instance;
            Loaded += (s, e) => MB_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
