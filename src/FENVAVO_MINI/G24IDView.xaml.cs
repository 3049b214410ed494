/*
 * Backs a page whose DataContext is the shared G24IDViewModel singleton, while its text and
 * visibility bindings are wired in code to the separate NavigationViewModel singleton. Page load
 * and unload are forwarded to the view model's commands, and a navigation guard lets only fresh
 * navigations through.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.FENVAVO_MINI
{
    /// <summary>
    /// Interaction logic for G24IDView.xaml
    /// </summary>
    public partial class G24IDView : Page
    {
        public G24IDView()
        {
            InitializeComponent();
            // Every G24IDView built attaches to the same Instance, so creating the page again does
            // not reset view model state.
            DataContext = G24IDViewModel.Instance;
            // Loaded and Unloaded can fire each time the page enters or leaves the visual tree, so
            // these commands may run on every visit.
            Loaded += (s, e) => G24IDViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => G24IDViewModel.Instance.UnloadedCmd.Execute(null);
            //设置绑定
            txtOldID.SetBinding(TextBlock.TextProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("G24_ADDR"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Source is set explicitly because DataContext is G24IDViewModel. With OneWay mode,
            // UpdateSourceTrigger has no effect, since it only governs writes back to the source.
            txtOldChannel.SetBinding(TextBlock.TextProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("G24_CHANNEL_TEXT"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            //控制显示
            PrimaryText.SetBinding(TextBlock.VisibilityProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("EnableChangeIDAndChannel"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BoolToVisibleConverter()
            });
            SecondaryText.SetBinding(TextBlock.VisibilityProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("EnableChangeIDAndChannel"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BoolToVisibleConverter()
            });
            // txtOldChannel carries two bindings on different properties: its Text from
            // G24_CHANNEL_TEXT and its Visibility here.
            txtOldChannel.SetBinding(TextBlock.VisibilityProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("EnableChangeIDAndChannel"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BoolToVisibleConverter()
            });
            // Four controls bind Visibility to EnableChangeIDAndChannel, each through its own
            // converter, so they change together when that property raises a change notification.
            cbChannel.SetBinding(ComboBox.VisibilityProperty, new Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("EnableChangeIDAndChannel"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BoolToVisibleConverter()
            });
        }
        private void Page_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh navigations are cancelled, while New navigations such as
            // Navigate calls still pass.
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
