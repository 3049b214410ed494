using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class MixPicView : Page
    {
        public MixPicView()
        {
            InitializeComponent();
            DataContext = MixPicViewModel.Instance;
            Loaded += (s, e) => MixPicViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixPicViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
