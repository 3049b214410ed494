/*
 * Code-behind for the mix entry page: MixEnterViewModel is both its data context and the model the
 * ME_ sub-pages bind to for IsCustomRGB and CustomColor. Loaded and Unloaded are forwarded to that
 * model's commands with the key grid gdKeys as parameter. The entire-keyboard checkbox and
 * brightness slider write straight into NavigationViewModel, and the frame frm only accepts new
 * navigations.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixEnterView.xaml 的交互逻辑
    /// </summary>
    public partial class MixEnterView : Page
    {
        public MixEnterView()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            // gdKeys is the parameter, so the view model's commands get this page's key grid
            // rather than null.
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(gdKeys);

            // MixEnterEntire is updated each time cbEntire is ticked or cleared.
            cbEntire.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MixEnterEntire)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Bright is shared with MixCircleView's slider.
            sldBright.SetBinding(Slider.ValueProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.Bright)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// 处理 frame 控件的导航事件。
        /// </summary>
        /// <param name="sender">事件发送者。</param>
        /// <param name="e">导航取消事件参数。</param>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // 取消后退、前进和刷新导航
            if (e.NavigationMode != NavigationMode.New)
            {
                // Cancel stops Back, Forward and Refresh before the frame changes content.
                e.Cancel = true;
            }
        }
    }
}
