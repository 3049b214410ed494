/*
 * Hosts the settings page, whose data context and Loaded/Unloaded commands belong to the
 * SettingViewModel singleton. Every settings control is bound in code to a property on the
 * NavigationViewModel singleton instead. Each of these bindings is two-way and updates on every
 * change, so a click or slider movement reaches NavigationViewModel at once. Settings edited here
 * and the brightness slider on MixTop therefore share one state holder.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// SettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingView : Page
    {
        public SettingView()
        {
            // The named controls exist only after InitializeComponent, so the bindings below
            // depend on this call running first.
            this.InitializeComponent();
            DataContext = SettingViewModel.Instance;
            // Loaded and Unloaded each forward to the singleton's commands with a null parameter.
            Loaded += (s, e) => SettingViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => SettingViewModel.Instance.UnloadedCmd.Execute(null);
            // Delay slider writes KeyDelay on each value change, not only when the drag
            // ends.
            this.sldDelay.SetBinding(RangeBase.ValueProperty, new Binding("KeyDelay") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Explicit Source means these check boxes ignore the SettingViewModel DataContext and
            // read and write NavigationViewModel directly.
            this.cbWirelessSleep.SetBinding(ToggleButton.IsCheckedProperty, new Binding("WirelessSleep") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // TwoWay makes a change raised by NavigationViewModel tick or clear the box too, not
            // only the reverse.
            this.cbHighFPS.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsHighFPS") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // This is the second slider on the page; like sldDelay it writes on each step rather
            // than on release.
            this.sldSleepTime.SetBinding(RangeBase.ValueProperty, new Binding("SleepTime") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // The binding path is resolved by name at run time, so renaming the property on
            // NavigationViewModel silently breaks this binding.
            this.cbComboWakeUp.SetBinding(ToggleButton.IsCheckedProperty, new Binding("ComboWakeUp") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.cbFnAltSwap.SetBinding(ToggleButton.IsCheckedProperty, new Binding("FnAltSwap") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.cbAutoLightOff.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AutoLightOff") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Each check box click immediately sets the matching NavigationViewModel property,
            // because the trigger is PropertyChanged.
            this.cbPowerLimit.SetBinding(ToggleButton.IsCheckedProperty, new Binding("PowerLimit") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // All nine bindings point at the same singleton, so a second SettingView instance
            // would show and edit the same values.
            this.cbDynBright.SetBinding(ToggleButton.IsCheckedProperty, new Binding("DynBright") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        private void gd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
