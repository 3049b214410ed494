using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MB_WvView : Page
    {
        public MB_WvView()
        {
            InitializeComponent();
            DataContext = MB_WvViewModel.Instance;
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
