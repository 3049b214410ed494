using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class MixEnterView : Page
    {
        public MixEnterView()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
