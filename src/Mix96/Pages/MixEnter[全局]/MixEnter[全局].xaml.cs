using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class MixEnterPage : Page
    {
        public MixEnterPage()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
