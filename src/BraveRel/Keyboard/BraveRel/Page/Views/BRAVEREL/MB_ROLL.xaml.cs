using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_ROLLPage : Page
    {
        public MB_ROLLPage()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(gdIndicator);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
