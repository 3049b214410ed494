using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Per-key lighting (NaviPage MIX_TOP; its Uri is a hidden string).
    /// </summary>
    public partial class MixTopPage : Page
    {
        public MixTopPage()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(gdKeys);
        }
    }
}
