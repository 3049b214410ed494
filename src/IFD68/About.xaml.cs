using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class About : Page
    {
        public About()
        {
            InitializeComponent();
            DataContext = AboutViewModel.Instance;
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
