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
            // The bindings below need the named controls that InitializeComponent creates, so they
            // must follow it.
            InitializeComponent();
            // Every binding is two-way with PropertyChanged, so each edit writes straight to the
            // shared NavigationViewModel instance, and its changes show here.
            sldDelay.SetBinding(Slider.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("DelayProg"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cbWirelessSleep.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("WaitWlSleepMode"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cbUsbSleep.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("WaitUsbSleepMode"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // This NumUpDown is the only sleep-time control and it is bound to the USB time.
            sldSleepTime.SetBinding(NumUpDown.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("WaitUsbSleepTime"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            cbComboWakeUp.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("WaitUsbWakeComboMode"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cbFnAltSwap.SetBinding(CheckTextButton.IsCheckedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("UsbFnAltSwitch"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        private void gd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
