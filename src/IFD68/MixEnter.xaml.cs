using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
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
