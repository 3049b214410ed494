/*
 * Code-behind for a page that uses MixCircleViewModel for its DataContext and lifecycle commands,
 * while binding its brightness slider, sync toggle and thirteen mode buttons to
 * NavigationViewModel.Instance. The slider and toggle write back two-way. The buttons only read
 * MC_Mode, each through its own converter, so the value of MC_Mode alone decides which buttons
 * light up. The effect pages in this namespace call this page's view model PageCmd when their
 * storyboards finish, and a navigation handler here lets only new navigations through.
 */
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RenraDex.UserControl;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// MixCircleView.xaml 的交互逻辑
    /// </summary>
    public partial class MixCircleView : Page
    {
        public MixCircleView()
        {
            // This runs before any SetBinding call below, because sldBright, cbIsNormalSync and
            // the btnMC_ fields are null until the XAML tree is built.
            InitializeComponent();
            // The DataContext is MixCircleViewModel, yet every binding in this constructor names
            // NavigationViewModel.Instance as an explicit Source, so those bindings do not depend
            // on the DataContext.
            DataContext = MixCircleViewModel.Instance;
            // Each load and unload of this page runs MixCircleViewModel's commands with a null
            // parameter, the same pattern the effect pages use for their own view models.
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);
            // Brightness lives on NavigationViewModel, not on this page's view model. TwoWay with
            // PropertyChanged writes Bright on every slider move rather than when focus leaves,
            // and a Bright change made elsewhere moves the slider.
            sldBright.SetBinding(Slider.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.Bright)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // Same write-through rule for the sync toggle: a click sets MC_Sync at once.
            cbIsNormalSync.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Sync)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // Each mode button reads the single MC_Mode property through its own converter, which
            // decides whether that button shows as active. The binding is OneWay, so a button's
            // state never writes MC_Mode. Choosing a mode must set MC_Mode elsewhere, and then every
            // button's highlight follows at once.
            btnMC_Breath.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_BreathModeConverter()
            });
            // Stream repeats the breath button's binding with only the converter swapped; the rule
            // for when MC_Mode counts as active for this button lives entirely in
            // MC_StreamModeConverter.
            btnMC_Stream.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_StreamModeConverter()
            });
            // ApmGradient and Gradient use separate converters, so which MC_Mode values light each
            // one is set by its converter, not by the button name.
            btnMC_ApmGradient.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_ApmGradientModeConverter()
            });
            btnMC_ApmStream.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_ApmStreamModeConverter()
            });
            btnMC_Gradient.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_GradientModeConverter()
            });
            btnMC_Star.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_StarModeConverter()
            });
            // Normally reads the same MC_Mode as every other button, so a single MC_Mode change
            // reruns all thirteen converters and each button updates its highlight.
            btnMC_Normally.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_NormallyModeConverter()
            });
            btnMC_Blink.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_BlinkModeConverter()
            });
            btnMC_ApmReptile.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_ApmReptileModeConverter()
            });
            // The timer button's highlight follows MC_Mode as the timer converter reads it;
            // MC_TimerView's own code-behind never sets MC_Mode.
            btnMC_Timer.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_TimerModeConverter()
            });
            btnMC_Bump.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_BumpModeConverter()
            });
            btnMC_Lazer.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_LazerModeConverter()
            });
            // This is the last of the thirteen mode buttons. A new mode needs both a converter
            // class and one more block like this one, or its button gets no highlight from this
            // code.
            btnMC_Horse.SetBinding(ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MC_Mode)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC_HorseModeConverter()
            });
        }
        /// <summary>
        /// Navigating handler that allows only NavigationMode.New, so Back, Forward and Refresh
        /// requests are cancelled and every page change has to arrive as a fresh navigation.
        /// </summary>
        private void Frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Setting Cancel stops the navigation outright, so a back request leaves the current
            // content in place instead of restoring an earlier page.
            if (e.NavigationMode != NavigationMode.New) e.Cancel = true;
        }
    }
}
