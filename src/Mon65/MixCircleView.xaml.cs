/*
 * Hosts the lighting-mode hub page. Its data context and its load and unload commands belong to
 * MixCircleViewModel, but the brightness slider and the ten mode buttons bind to the
 * NavigationViewModel singleton. sldBright reads and writes MixCircleBright, and each button reads
 * MC_Mode through its own converter to decide whether it shows as active. Frm_Navigating lets only
 * new navigations through and cancels back, forward and refresh.
 */
using RenraDex.Helpers;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    public partial class MixCircleView : Page
    {
        public MixCircleView()
        {
            // This has to run before the bindings, because sldBright and the buttons stay null
            // until the XAML is loaded. Every change of sldBright is written straight into
            // MixCircleBright.
            InitializeComponent();
            // Bindings with no Source resolve here, while every binding set below names
            // NavigationViewModel explicitly, so the two view models supply different parts of the
            // page.
            DataContext = MixCircleViewModel.Instance;
            // Each Loaded event runs the command again, so a page that is shown repeatedly
            // triggers it once per load on the same singleton.
            Loaded += (s, e) => MixCircleViewModel.Instance.LoadedCmd.Execute(null);
            // Runs on every unload, with a null parameter, just as the load command does.
            Unloaded += (s, e) => MixCircleViewModel.Instance.UnloadedCmd.Execute(null);
            //双向绑定
            sldBright.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MixCircleBright"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // Each mode button binds one-way to the same MC_Mode, and its own converter
            // decides whether it shows as active. The buttons only show the mode and never set it,
            // so a new mode needs its own converter and a binding like these.
            btnMC_Eq.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_EqModeConverter()
            });
            // This binding and those below differ from the Eq binding only in the target button
            // and the converter class. Because all ten share source and path, one change to
            // MC_Mode re-runs all ten converters, and any button whose converter returns active
            // lights up.
            btnMC_Breath.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_BreathModeConverter()
            });
            btnMC_Stream.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_StreamModeConverter()
            });
            btnMC_ApmGradient.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_ApmGradientModeConverter()
            });
            btnMC_ApmStream.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_ApmStreamModeConverter()
            });
            btnMC_Gradient.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_GradientModeConverter()
            });
            btnMC_Star.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_StarModeConverter()
            });
            btnMC_Normally.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_NormallyModeConverter()
            });
            btnMC_Blink.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_BlinkModeConverter()
            });
            // This is the last of the ten mode buttons; a new mode added after it follows the same
            // pattern.
            btnMC_ApmReptile.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath("MC_Mode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                Converter = new MC65_ApmReptileModeConverter()
            });
        }

        /// <summary>
        /// Attached to a navigation source's Navigating event; it decides per request whether the
        /// navigation proceeds.
        /// </summary>
        private void Frm_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // NavigationMode is New for a fresh Navigate call and Back, Forward or Refresh for
            // journal moves and reloads.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                // Cancelling stops back, forward and refresh, so the frame changes page only
                // through explicit new navigations.
                e.Cancel = true;
            }
        }
    }
}
