/*
 * Settings page code-behind whose own lifecycle goes to the SettingViewModel singleton, while six
 * controls are bound two-way in code to properties of NavigationViewModel.Instance, so options
 * such as key delay, sleep settings and Fn/Alt swap live on the navigation view model rather than
 * on the page's data context.
 */
using RenraDex.UserControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// SettingView.xaml 的互動邏輯
    /// </summary>
    public partial class SettingView : Page
    {
        public SettingView()
        {
            InitializeComponent();
            DataContext = SettingViewModel.Instance;
            Loaded += (s, e) => SettingViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => SettingViewModel.Instance.UnloadedCmd.Execute(null);
            // Each binding needs an explicit Source because DataContext is SettingViewModel, and
            // without it the paths would resolve against the wrong object; the PropertyChanged
            // trigger pushes every change straight back to the source.
            sldDelay.SetBinding(Slider.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("KeyDelay"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cbWirelessSleep.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("WirelessSleep"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cbUsbSleep.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("UsbSleep"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // Despite the sld prefix this control is a NumUpDown, so the binding targets
            // NumUpDown.ValueProperty.
            sldSleepTime.SetBinding(NumUpDown.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("SleepTime"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // The remaining check buttons follow the same pattern, and a property name mistyped in
            // a PropertyPath fails silently at runtime rather than at compile time.
            cbComboWakeUp.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("ComboWakeUp"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cbFnAltSwap.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("FnAltSwap"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        private void gd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
