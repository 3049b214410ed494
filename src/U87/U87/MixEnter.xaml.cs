using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Per-key lighting (NaviPage Frame: U87/MixEnter.xaml).
    /// </summary>
    public partial class MixEnterPage : Page
    {
        public MixEnterPage()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(gdKeys);
        }
    }
}
