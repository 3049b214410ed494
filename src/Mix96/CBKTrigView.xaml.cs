using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// CBKTrigView.xaml 的交互逻辑
    /// </summary>
    public partial class CBKTrigView : Page
    {
        public CBKTrigView()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Runs when the sbTrig storyboard finishes, so the sub-page is cleared only after
            // the animation ends.
            ComboKeyProgViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }

        private void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, forward and refresh are cancelled, so the inner frame only ever shows pages
            // reached by new navigation.
            if (e.NavigationMode != NavigationMode.New)
                e.Cancel = true;
        }
    }
}
