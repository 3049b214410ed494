/*
 * Code-behind for the mix circle page: MixCircleViewModel is its data context and gets the Loaded
 * and Unloaded events as commands, while every other control is bound in code to the shared
 * NavigationViewModel. The brightness slider and sync checkbox read and write Bright and MC_Sync.
 * Thirteen mode buttons each show, through their own converter, whether MC_Mode currently matches
 * them; none of these bindings changes MC_Mode. The embedded frame frm accepts only new
 * navigations.
 */
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.U98
{
    public partial class MixCircleView : Page
    {
        public MixCircleView()
        {
            InitializeComponent();
            // The view model is a shared instance, so its state survives when this page is
            // recreated.
            DataContext = MixCircleViewModel.Instance;
            // A null parameter is passed here, unlike MixEnterView, which passes its key grid.
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);

            // Bright is the same property that sldBright on MixEnterView binds, so a brightness
            // set on either page shows on the other.
            sldBright.SetBinding(Slider.ValueProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.Bright)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Ticking cbIsNormalSync writes MC_Sync at once because of the PropertyChanged
            // trigger.
            cbIsNormalSync.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Sync)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // OneWay: MC_Mode decides whether btnMC_Breath is drawn as active, and
            // MC_BreathModeConverter turns the mode value into that flag; any change to MC_Mode
            // re-runs all thirteen mode converters.
            btnMC_Breath.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_BreathModeConverter()
            });
            // Each button gets its own converter instance; they differ only in which mode they
            // treat as active.
            btnMC_Stream.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_StreamModeConverter()
            });
            // MC_ApmGradientModeConverter decides this button's active state from the same MC_Mode
            // value.
            btnMC_ApmGradient.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_ApmGradientModeConverter()
            });
            // Same pattern: btnMC_ApmStream is lit only when its converter maps the current
            // MC_Mode to active.
            btnMC_ApmStream.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_ApmStreamModeConverter()
            });
            // A new lighting mode needs its own button, converter and a binding like these.
            btnMC_Gradient.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_GradientModeConverter()
            });
            // No binding here writes back, so choosing btnMC_Star does not change MC_Mode through
            // this binding.
            btnMC_Star.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_StarModeConverter()
            });
            // MC_NormallyModeConverter reads the same MC_Mode value the other buttons use.
            btnMC_Normally.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_NormallyModeConverter()
            });
            // Source is NavigationViewModel rather than this page's DataContext, so the state
            // follows the shared model.
            btnMC_Blink.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_BlinkModeConverter()
            });
            // btnMC_ApmReptile follows MC_Mode through MC_ApmReptileModeConverter.
            btnMC_ApmReptile.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_ApmReptileModeConverter()
            });
            // btnMC_Timer's IsActived is recomputed whenever MC_Mode raises a change.
            btnMC_Timer.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_TimerModeConverter()
            });
            // btnMC_Bump is bound with the same OneWay pattern as the other mode buttons.
            btnMC_Bump.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_BumpModeConverter()
            });
            // The converter keeps the Lazer spelling of its button's name.
            btnMC_Lazer.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_LazerModeConverter()
            });
            // Last of the thirteen mode bindings; MC_HorseModeConverter decides this button's
            // state.
            btnMC_Horse.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_HorseModeConverter()
            });
        }

        /// <summary>
        /// Handles the Navigating event of the frm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NavigatingCancelEventArgs"/> instance containing the event data.</param>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // 取消后退、前进和刷新导航
            if (e.NavigationMode != NavigationMode.New)
            {
                // Of the NavigationMode values New, Back, Forward and Refresh, only New reaches
                // the frame; cancelling here keeps the frame's journal from bringing back an
                // earlier page.
                e.Cancel = true;
            }
        }
    }
}
