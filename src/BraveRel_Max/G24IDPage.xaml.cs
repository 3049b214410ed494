using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public partial class G24IDPage : Page
    {
        public G24IDPage()
        {
            InitializeComponent();
            DataContext = G24IDViewModel.Instance;
            Loaded += (s, e) => G24IDViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => G24IDViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
