using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class MixTopPage : Page
    {
        public MixTopPage()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
