using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class FullKeyProgPage : Page
    {
        public FullKeyProgPage()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
