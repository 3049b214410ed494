using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public partial class MixEnterPage : Page
    {
        public MixEnterPage()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
