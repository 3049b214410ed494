using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class AboutPage : Page
    {
        public AboutPage()
        {
            InitializeComponent();
            DataContext = AboutViewModel.Instance;
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
