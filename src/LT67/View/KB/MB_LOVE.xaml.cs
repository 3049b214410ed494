using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MB_LoveView : Page
    {
        public MB_LoveView()
        {
            InitializeComponent();
            DataContext = MB_LoveViewModel.Instance;
            Loaded += (s, e) => MB_LoveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LoveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
