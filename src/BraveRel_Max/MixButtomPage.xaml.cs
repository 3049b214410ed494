using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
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
