using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Colour map (NaviPage Frame: U87/MixTop.xaml).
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
