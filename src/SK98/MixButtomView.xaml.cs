/*
 * Page for the bottom lighting panel. Its context and lifecycle commands go to
 * MixButtomViewModel.Instance. The brightness slider is bound TwoWay to
 * NavigationViewModel.KBLight, so every drag step is written back immediately. Each mode button's
 * active state comes from NavigationViewModel.MB_Mode through a converter of its own. The hosted
 * frame accepts only new navigations, so sub pages change by fresh navigation and never through
 * history.
 */
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MixButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MixButtomView()
        {
            // 实体化
            InitializeComponent();
            // The slider and button bindings below set NavigationViewModel.Instance as an explicit
            // Source, so this DataContext does not reach them.
            DataContext = MixButtomViewModel.Instance;
            // The sub pages' exit handlers also call MixButtomViewModel.Instance, through PageCmd,
            // so this panel and its children coordinate through that model.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);

            // 亮度条绑定
            sldBright.SetBinding(Slider.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"KBLight"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            // 按键状态绑定
            btnMB_Eq.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_EqSpecModeConverter(),
            });

            // Like the Eq button above, Breath reads MB_Mode OneWay, and its converter decides
            // whether this button shows as active.
            btnMB_Breath.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_BreathModeConverter(),
            });

            // Stream uses the same pattern, with only the converter changed, so a new mode button
            // needs its own converter class.
            btnMB_Stream.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_StreamModeConverter()
            });

            // OneWay means pressing this button never writes MB_Mode back through the binding.
            btnMB_Star.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_StarModeConverter()
            });

            // When MB_Mode changes, every button binding on MB_Mode runs its converter again and
            // refreshes its active state.
            btnMB_Gradient.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_GradientModeConverter()
            });

            // This binding drives only the active state; the Normally editor page binds its colour
            // panel separately.
            btnMB_Normally.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_NormallyModeConverter()
            });

            // Roll follows the same MB_Mode-plus-converter rule as the buttons above.
            btnMB_Roll.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_RollModeConverter()
            });

            // Ripple's active state is also derived only from MB_Mode through its converter.
            btnMB_Ripple.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_RippleModeConverter()
            });

            // Wind is the last of the nine buttons bound to the same MB_Mode source.
            btnMB_Wind.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath($"MB_Mode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_WindModeConverter()
            });
        }

        /// <summary>
        /// 只允许新的页面导航，禁止回退、前进和刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Example: a history back request arrives with NavigationMode.Back, fails this test
            // and is cancelled, so the frame cannot reopen an earlier page from its journal.
            if (e.NavigationMode != NavigationMode.New)
            {
                // Cancelling stops the navigation before the frame content changes.
                e.Cancel = true;
            }
        }
    }
}
