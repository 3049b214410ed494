using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class CBKPage : Page
    {
        public CBKPage()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
