using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_NORMALLYPage : Page
    {
        public MB_NORMALLYPage()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
