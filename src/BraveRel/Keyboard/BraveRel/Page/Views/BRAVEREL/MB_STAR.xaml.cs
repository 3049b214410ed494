using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_STARPage : Page
    {
        public MB_STARPage()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
