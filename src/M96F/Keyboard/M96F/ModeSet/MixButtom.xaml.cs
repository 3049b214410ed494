using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MixButtomView : Page
    {
        public MixButtomView()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
