using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro21
{
    public partial class MixButtomPage : Page
    {
        public MixButtomPage()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
