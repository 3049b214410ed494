/*
 * Code-behind for the lighting-effects page. The XAML bindings use the static
 * MixButtomViewModel.Instance as their DataContext, and that view model also receives the page's
 * Loaded and Unloaded events. The brightness slider and the effect buttons are bound in code to
 * NavigationViewModel.Instance, which is a different object. Each of those bindings names its
 * Source explicitly, so it does not depend on the DataContext and still resolves if the
 * DataContext is changed. A navigation handler then lets only new navigations through.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.ID68
{
    /// <summary>
    /// MixButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    {
        /// <summary>
        /// Wires the brightness slider and every effect button to the shared
        /// NavigationViewModel.Instance, so a newly built page shows the current state rather than
        /// defaults. The slider binding is TwoWay with PropertyChanged, so each drag step writes
        /// Bright straight away instead of waiting for the slider to lose focus. Every
        /// effect button binds IsActived OneWay to the same MB_Mode property. Each button has its
        /// own converter that turns the mode into true or false for that one button, so a single
        /// change to MB_Mode refreshes every button's highlight at once. Because the bindings are
        /// OneWay, a button's highlight never writes anything back into MB_Mode. Adding an effect
        /// takes three things: a button in the XAML, a binding here, and a matching converter. The
        /// on-screen order comes from the WrapPanel in the XAML, not from the order of the bindings
        /// here. For example, btnMB_Associate is bound second but shown thirteenth.
        /// </summary>
        public MixButtomView()
        {
            // InitializeComponent must come first. It parses the XAML and fills the named fields
            // such as sldBright and every btnMB_ button, and it attaches any event handlers
            // declared in markup, such as frm_Navigating. Until it returns, those fields are null,
            // so moving any SetBinding call above this line would throw a NullReferenceException
            // while the page is being built.
            InitializeComponent();
            // The DataContext is the static Instance, so every MixButtomView built from this
            // constructor shares one view model object. Its state therefore outlives any single
            // page and is seen again when a new page is created. Assigning it after
            // InitializeComponent is fine, because WPF re-evaluates DataContext-relative bindings
            // when the property changes. The code bindings below name their own Source, so they
            // ignore this value.
            DataContext = MixButtomViewModel.Instance;
            // WPF can raise Loaded more than once for one page object, each time it enters a
            // visual tree (for example, when a frame shows it again). LoadedCmd therefore runs
            // once per visit, not once per page instance, and gets a null parameter every time.
            // The page holds this delegate, and the subscription gives the static view model no
            // reference back to the page.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            // Unloaded fires when the page leaves the visual tree, so over the page's lifetime
            // each LoadedCmd run can be followed by one UnloadedCmd run. The two commands run as a
            // pair per visit. As with Loaded, the parameter is always null, and the handler is
            // never removed, so it stays attached for as long as the page object lives.
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
            #region 滑块绑定
            //亮度
            sldBright.SetBinding(Slider.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.Bright)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            #endregion

            #region 按钮绑定
            //彩光
            btnMB_Eq.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_EqSpecModeConverter()
            });
            //智能相随
            btnMB_Associate.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_AssociateModeConverter()
            });

            //呼吸
            btnMB_Breath.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_BreathModeConverter()
            });

            //随我流动
            btnMB_Stream.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_StreamModeConverter()
            });

            //星火璀璨
            btnMB_Star.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_StarModeConverter()
            });

            //渐变
            btnMB_Gradient.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_GradientModeConverter()
            });

            //常亮
            btnMB_Normally.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_NormallyModeConverter()
            });

            //音乐律动-滚动
            btnMB_Roll.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_RollModeConverter()
            });

            //音乐律动-涟漪
            btnMB_Ripple.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_RippleModeConverter()
            });

            //音乐律动-微风
            btnMB_Wind.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_WindModeConverter()
            });

            //音乐律动-波浪
            btnMB_Wave.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_WaveModeConverter()
            });

            //音乐律动-梯度
            btnMB_Ladder.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_LadderModeConverter()
            });

            //音乐律动-雨滴
            btnMB_Rain.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_RainModeConverter()
            });

            //音乐律动-十字
            btnMB_Cross.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_CrossModeConverter()
            });

            //音乐律动-蹦迪
            btnMB_Bump.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_BumpModeConverter()
            });

            //音乐律动-歪歪
            btnMB_Wv.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_WvModeConverter()
            });

            //动感律动-风车
            btnMB_Rotation.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_RotationModeConverter()
            });

            //动感律动-眨眼
            btnMB_Blink.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_BlinkModeConverter()
            });

            //动感律动-炸裂
            btnMB_Donut.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_DonutModeConverter()
            });

            //动感律动-心跳
            btnMB_Love.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_LoveModeConverter()
            });

            //动感律动-螺旋
            btnMB_Helix.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_HelixModeConverter()
            });

            //动感律动-MOBA
            btnMB_Moba.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_MobaModeConverter()
            });

            //动感律动-FPS
            btnMB_Fps.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath(nameof(NavigationViewModel.MB_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new Helpers.MB_FpsModeConverter()
            });
            #endregion
        }

        /// <summary>
        /// Handles a cancellable Navigating event, inspecting only e.NavigationMode. The WPF
        /// NavigationMode values are New, Back, Forward and Refresh. Only New may proceed, so a
        /// fresh Navigate call or Source change loads normally. Any journal-driven or reload
        /// request is stopped before it starts, and whatever content is currently shown stays in
        /// place.
        /// </summary>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancelling here keeps the current content and its state instead of reloading it. For
            // example, a Refresh request arrives with NavigationMode.Refresh, which is not New, so
            // Cancel is set and nothing reloads. A Back or Forward request is handled the same
            // way, since neither is New, so journal navigation also leaves the displayed content
            // unchanged.
            if (e.NavigationMode != NavigationMode.New)
                e.Cancel = true;//禁用刷新
        }
    }
}
