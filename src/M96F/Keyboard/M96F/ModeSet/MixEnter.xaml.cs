using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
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
