using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class KeyProgPage : Page
    {
        public KeyProgPage()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
