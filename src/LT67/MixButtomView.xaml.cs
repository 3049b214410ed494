/*
 * Wires up a page of lighting controls in code. The page takes the shared MixButtomViewModel
 * instance as its data context and passes its Loaded and Unloaded events to that instance's
 * commands. The brightness slider and every mode button are bound directly to the
 * NavigationViewModel singleton instead. The slider writes Bright back as it moves, and each mode
 * button reads MB_Mode one way through a converter of its own, which maps the current mode to that
 * button's IsActived state, so one change of MB_Mode refreshes all of them. A frame on the page
 * accepts only new navigations.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Interaction logic for MixButtomView.xaml
    /// </summary>
    public partial class MixButtomView : Page
    {
        #region Construction
        /// <summary>
        /// Runs once per page object; every instance shares the one MixButtomViewModel and
        /// NavigationViewModel, so two live copies of this page show and change the same state.
        /// </summary>
        public MixButtomView()
        {
            // Builds the named elements from the XAML; sldBright and the btnMB_ fields stay null
            // until it returns, so every SetBinding below has to come after it.
            InitializeComponent();
            // Serves only the XAML's own bindings; the bindings made in code below set
            // NavigationViewModel.Instance as their Source, so changing this data context does not
            // affect them.
            DataContext = MixButtomViewModel.Instance;
            // Loaded is raised each time the page enters the visual tree, such as when a frame
            // shows it again, so LoadedCmd can run several times against the same shared instance.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            // Neither lambda is ever detached, so both stay on this page object for its whole
            // life. Each one reads Instance when it runs rather than holding a copy taken at
            // construction.
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);

            // Two-way with a PropertyChanged trigger, so each step while the slider is dragged is
            // written to the view model at once, not only on release. Anything reacting to
            // Bright runs for every intermediate value.
            this.sldBright.SetBinding(
                Slider.ValueProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.Bright)),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            // 灯光特效模式样式更新。
            this.btnMB_Eq.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_EqSpecModeConverter()
                });
            // Follows the btnMB_Eq pattern, which every mode button below repeats: the same Source
            // and MB_Mode path, but a converter type of its own. Each button therefore decides
            // from the one shared mode value whether it is the active one. Adding a mode button
            // means adding its converter and another block like this.
            this.btnMB_Associate.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_AssociateModeConverter()
                });
            // OneWay: setting IsActived on btnMB_Breath never writes to MB_Mode; the binding only
            // carries the mode from the view model to the button.
            this.btnMB_Breath.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_BreathModeConverter()
                });
            this.btnMB_Stream.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_StreamModeConverter()
                });
            this.btnMB_Star.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_StarModeConverter()
                });
            // Each block creates a new converter instance here, so no converter object is shared
            // between buttons.
            this.btnMB_Gradient.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_GradientModeConverter()
                });
            this.btnMB_Normally.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_NormallyModeConverter()
                });
            this.btnMB_Roll.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_RollModeConverter()
                });
            this.btnMB_Ripple.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_RippleModeConverter()
                });
            // When MB_Mode raises a change, every one of these bindings is notified and each
            // converter runs again, so the work grows with each button added to this list.
            this.btnMB_Wind.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_WindModeConverter()
                });
            this.btnMB_Wave.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_WaveModeConverter()
                });
            // The initial IsActived comes from the MB_Mode value already set when the binding is
            // applied, so a button reflects the current mode as soon as the page is built, before
            // any change is raised.
            this.btnMB_Ladder.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_LadderModeConverter()
                });
            this.btnMB_Rain.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_RainModeConverter()
                });
            this.btnMB_Cross.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_CrossModeConverter()
                });
            this.btnMB_Bump.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_BumpModeConverter()
                });
            // nameof yields just the property name "MB_Mode", so the path is resolved against the
            // Source object at run time. A rename of the property still updates this text at
            // compile time.
            this.btnMB_Wv.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_WvModeConverter()
                });
            this.btnMB_Rotation.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_RotationModeConverter()
                });
            this.btnMB_Blink.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_BlinkModeConverter()
                });
            this.btnMB_Donut.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_DonutModeConverter()
                });
            this.btnMB_Love.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_LoveModeConverter()
                });
            this.btnMB_Helix.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_HelixModeConverter()
                });
            this.btnMB_Moba.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_MobaModeConverter()
                });
            // This is the last of the mode buttons; a button not listed here is not tied to
            // MB_Mode by any binding in this constructor.
            this.btnMB_Fps.SetBinding(
                ImageButton.IsActivedProperty,
                new Binding
                {
                    Source = NavigationViewModel.Instance,
                    Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new MB_FpsModeConverter()
                });
        }
        #endregion

        /// <summary>
        /// Handler for a frame's Navigating event. Only NavigationMode.New passes; Back, Forward
        /// and Refresh are cancelled, so the frame's journal cannot return it to an earlier page
        /// and a refresh does not reload the current one. For example, a back request arrives with
        /// NavigationMode.Back, Cancel is set to true, and the frame keeps showing its current
        /// content.
        /// </summary>
        private void frm_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // 页面切换后的严重控制机制。
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
                e.Cancel = true;
        }

    }
}
