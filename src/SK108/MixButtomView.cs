/*
 * Code-behind for the mix-bottom lighting page. Its DataContext and its load and unload commands
 * come from the MixButtomViewModel singleton. The controls set up here bind to the
 * NavigationViewModel singleton instead: a slider edits MixLightBright, and three radio buttons
 * and nine image buttons show MixLightType and MixLightMode through converters, one converter per
 * button. Navigations reported to frm_Navigating are limited to new ones, so history cannot bring
 * an earlier page back.
 */
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.SK108
{ 
    /// <summary>
    /// MixButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    { 
        public MixButtomView()
        {
            // InitializeComponent must run first so that the named controls used by the bindings
            // below exist.
            InitializeComponent();
            // DataContext serves the XAML bindings. Every binding set below names its Source
            // explicitly, so it does not depend on this DataContext.
            DataContext = MixButtomViewModel.Instance;
            // Loaded can fire again whenever the page re-enters the visual tree, so LoadedCmd and
            // UnloadedCmd may each run several times on the same singleton over the page's life.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
            //初始化
            this.sldBright.SetBinding(Slider.ValueProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightBright)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // OneWay: the three radio buttons only reflect MixLightType, each through its own
            // converter. A click does not write back through these bindings, so the type has to be
            // changed by other code.
            this.btnDC.SetBinding(RadioButton.IsCheckedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightType)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new KeyMem2ToBoolConverter() });
            this.btnDC_PLUS.SetBinding(RadioButton.IsCheckedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightType)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new KeyMem3ToBoolConverter() });
            this.btnPWM.SetBinding(RadioButton.IsCheckedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightType)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new KeyMem4ToBoolConverter() });

            // Each mode button's active state is derived from MixLightMode through a converter
            // dedicated to that button. The binding is OneWay, so these buttons follow the mode
            // but never set it.
            this.btnMB_Eq.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_EqSpecModeConverter() });
            this.btnMB_Breath.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_BreathModeConverter() });
            this.btnMB_Stream.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_StreamModeConverter() });
            this.btnMB_Star.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_StarModeConverter() });
            this.btnMB_Gradient.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_GradientModeConverter() });
            this.btnMB_Normally.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_NormallyModeConverter() });
            this.btnMB_Roll.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_RollModeConverter() });
            this.btnMB_Ripple.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_RippleModeConverter() });
            this.btnMB_Wind.SetBinding(UserControl.ImageButton.IsActivedProperty, new Binding() { Source = NavigationViewModel.Instance, Path = new PropertyPath(nameof(NavigationViewModel.Instance.MixLightMode)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_WindModeConverter() });
        }

        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh navigations are cancelled and only New passes. Journal
            // history therefore cannot restore an earlier page, and each page switch must be an
            // explicit new navigation.
            if(e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
