using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// MixButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    {
        public MixButtomView()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);

            // Two-way binding with PropertyChanged pushes every slider move straight into the
            // shared brightness value, not just on release or focus loss.
            sldBright.SetBinding(Slider.ValueProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.Brightness)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            #region 绑定模式选择按钮 ImageButton 的 IsActived 属性
            // All mode buttons bind one-way to the same current mode, each through its own
            // converter, so the buttons only reflect the active effect and clicking cannot change
            // the mode through this binding.
            btnMB_Eq.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_EqSpecModeConverter() });
            btnMB_Breath.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_BreathModeConverter() });
            btnMB_Stream.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_StreamModeConverter() });
            btnMB_Star.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_StarModeConverter() });
            btnMB_Gradient.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_GradientModeConverter() });
            // Each converter decides whether its button is active, so at most one button lights up
            // only if the converters match distinct modes.
            btnMB_Normally.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_NormallyModeConverter() });
            btnMB_Roll.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_RollModeConverter() });
            btnMB_Ripple.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_RippleModeConverter() });
            btnMB_Wind.SetBinding(ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new Helpers.MB_WindModeConverter() });
            #endregion
        }

        /// <summary>
        /// Frame 导航事件，只允许新导航，禁止后退、前进和刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only fresh navigations go through; back, forward and refresh are cancelled so the
            // frame never reloads an earlier effect page from its journal.
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
