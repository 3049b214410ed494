using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MB_DonutView : Page
    {
        public MB_DonutView()
        {
            InitializeComponent();
            DataContext = MB_DonutViewModel.Instance;
            Loaded += (s, e) => MB_DonutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_DonutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
