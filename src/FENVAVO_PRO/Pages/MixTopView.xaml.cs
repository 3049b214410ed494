using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixTopView : Page
    {
        public MixTopView()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdLed);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
