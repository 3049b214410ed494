using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class MixTopView : Page
    {
        public MixTopView()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
