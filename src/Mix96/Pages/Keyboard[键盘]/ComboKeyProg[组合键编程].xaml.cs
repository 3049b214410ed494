using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class ComboKeyProgPage : Page
    {
        public ComboKeyProgPage()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
