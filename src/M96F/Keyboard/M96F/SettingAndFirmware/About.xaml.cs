using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class AboutView : Page
    {
        public AboutView()
        {
            InitializeComponent();
            DataContext = AboutViewModel.Instance;
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
