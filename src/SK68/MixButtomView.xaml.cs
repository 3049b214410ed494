/*
 * Sets up the page that hosts the MixButtom lighting controls. Its DataContext and Loaded and
 * Unloaded commands go to the shared MixButtomViewModel.Instance. The MB_ sub-pages call this same
 * view model's PageCmd with "OPEN" when their storyboards finish. The brightness slider, the three
 * KeyMem toggle buttons and every mode button are bound in code to NavigationViewModel.Instance,
 * so their state lives in that singleton rather than in the page. The navigation handler lets only
 * new navigations through and cancels the rest.
 */
namespace RenraDex.Keyboard.SK68
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Navigation;
    using RenraDex.Helpers;
    using RenraDex.UserControl;

    /// <summary>
    /// MixButtomView.xaml交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MixButtomView"/> class.
        /// </summary>
        public MixButtomView()
        {
            // InitializeComponent has to run first because it creates the named controls
            // (sldBright, btnDC, the mode buttons) that the SetBinding calls below use; before it
            // they are null.
            this.InitializeComponent();
            // The view model is a static Instance, so every new copy of this page shares one state
            // object, and values set on an earlier visit are still there.
            DataContext = MixButtomViewModel.Instance;
            // WPF can raise Loaded more than once for the same page, for example when it is taken
            // out of the visual tree and put back, and LoadedCmd then runs again with a null
            // parameter each time.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            // These lambdas are never detached, so they stay attached for the whole life of the
            // page.
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
            // TwoWay with PropertyChanged pushes every slider move into Bright at once, not
            // when focus leaves, and changes made elsewhere move the slider.
            this.sldBright.SetBinding(RangeBase.ValueProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.Bright)),
                Mode = BindingMode.TwoWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // OneWay means the checked state is only read from KeyMem through the converter, and
            // this binding never writes a click back into KeyMem.
            this.btnDC.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.KeyMem)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new KeyMem2ToBoolConverter()
            });

            // This binding uses the same KeyMem source as btnDC but a different converter, so both
            // buttons' checked states come from the one KeyMem value.
            this.btnDC_PLUS.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.KeyMem)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new KeyMem3ToBoolConverter()
            });

            // This is the third reader of KeyMem, so a single change to KeyMem re-runs all three
            // converters and can move the checked mark from one button to another.
            this.btnPWM.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.KeyMem)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new KeyMem4ToBoolConverter()
            });

            // Every mode button's IsActived is bound OneWay to MB_Mode. Its own converter
            // decides whether that button is lit, so only the view model's mode changes which
            // button is active. A new mode button needs a matching converter and binding here. The
            // order of these bindings does not matter.
            this.btnMB_Eq.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_EqSpecModeConverter()
            });

            this.btnMB_Breath.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_BreathModeConverter()
            });

            this.btnMB_Stream.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_StreamModeConverter()
            });

            this.btnMB_Star.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_StarModeConverter()
            });

            this.btnMB_Gradient.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_GradientModeConverter()
            });

            this.btnMB_Normally.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_NormallyModeConverter()
            });

            this.btnMB_Roll.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_RollModeConverter()
            });

            this.btnMB_Ripple.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_RippleModeConverter()
            });

            // This is the last mode button. Like the others, its binding is set once in the
            // constructor and kept for the page's lifetime.
            this.btnMB_Wind.SetBinding(ImageButton.IsActivedProperty, new Binding
            {
                Path = new PropertyPath(nameof(NavigationViewModel.Instance.MB_Mode)),
                Mode = BindingMode.OneWay,
                Source = NavigationViewModel.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new MB_WindModeConverter()
            });
        }

        /// <summary>
        /// Cancels every navigation whose mode is not New, so only fresh navigations to content
        /// take effect, while journal moves and reloads are refused.
        /// </summary>
        private void Frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // For example, a GoBack call raises Navigating with NavigationMode.Back and reaches
            // the cancel below, while a Navigate call with new content arrives as New and passes.
            if (e.NavigationMode != NavigationMode.New)
            {
                // Setting Cancel stops the navigation before the current content is replaced.
                e.Cancel = true;
            }
        }
    }
}
