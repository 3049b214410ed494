/*
 * Backs a WPF page with a brightness slider and a set of lighting-mode buttons. The shared
 * MixButtomViewModel singleton is the DataContext, and its Loaded and Unloaded commands run as the
 * page enters and leaves the tree. The slider and all 23 buttons are bound in code to
 * NavigationViewModel rather than to the DataContext. The slider binding is two-way. Each button
 * binding is one-way to a single shared property, through its own converter that turns that one
 * value into the button's IsActived state. A navigation handler lets a frame accept only new
 * navigations.
 */
namespace RenraDex.Keyboard.LT64
{
    using RenraDex.Helpers;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Navigation;
    
    
    /// <summary>
    /// MixButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    {
        
        public MixButtomView()
        {
            // This must stay first. It builds the elements declared in the markup, including
            // sldBright and every btnMB_ field, and the SetBinding calls below would dereference
            // null fields if they ran before it.
            this.InitializeComponent();
            // Every instance of this page shares the one view model, so its state outlives any
            // single page object. Bindings in the markup that have no explicit source resolve
            // against it.
            DataContext = MixButtomViewModel.Instance;
            // Both lambdas pass null as the command parameter. WPF can raise Loaded and Unloaded
            // more than once for the same page when it is removed from and re-added to the tree,
            // so these commands may run repeatedly per instance.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
            // Brightness is read from and written to NavigationViewModel, not to this page's view
            // model, so any other view bound to that property sees the same value. TwoWay with
            // PropertyChanged pushes every slider step to the source at once, and a change made in
            // the view model moves the slider.
            this.sldBright.SetBinding(Slider.ValueProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21464)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged 
            });
            // All 23 button bindings from here on share this source and the same string-table
            // path, so one change of that property re-runs all 23 converters; only the converter
            // class differs. Each converter decides from the shared value whether its own button
            // is active. Because the binding is OneWay, a button never writes back through it, and
            // its highlight changes only when the source property changes.
            this.btnMB_Eq.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_EqSpecModeConverter()
            });
            // Each binding gets its own new converter instance. None is shared between buttons, so
            // one button's mapping can be changed without touching the others.
            this.btnMB_Associate.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_AssociateModeConverter()
            });
            this.btnMB_Breath.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_BreathModeConverter()
            });
            this.btnMB_Stream.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_StreamModeConverter()
            });
            this.btnMB_Star.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_StarModeConverter()
            });
            this.btnMB_Gradient.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_GradientModeConverter()
            });
            this.btnMB_Normally.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_NormallyModeConverter()
            });
            this.btnMB_Roll.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_RollModeConverter()
            });
            this.btnMB_Ripple.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_RippleModeConverter()
            });
            this.btnMB_Wind.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_WindModeConverter()
            });
            this.btnMB_Wave.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_WaveModeConverter()
            });
            this.btnMB_Ladder.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_LadderModeConverter()
            });
            this.btnMB_Rain.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_RainModeConverter()
            });
            this.btnMB_Cross.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_CrossModeConverter()
            });
            this.btnMB_Bump.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, 
                Converter = new MB_BumpModeConverter()
            });
            this.btnMB_Wv.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_WvModeConverter()
            });
            this.btnMB_Rotation.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_RotationModeConverter()
            });
            this.btnMB_Blink.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_BlinkModeConverter()
            });
            this.btnMB_Donut.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_DonutModeConverter()
            });
            this.btnMB_Love.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_LoveModeConverter()
            });
            this.btnMB_Helix.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_HelixModeConverter()
            });
            this.btnMB_Moba.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_MobaModeConverter()
            });
            // This is the last mode binding. A further mode button needs its own binding of this
            // shape, with a converter for its mode, to follow the shared mode property.
            this.btnMB_Fps.SetBinding(RenraDex.UserControl.ImageButton.IsActivedProperty, new Binding()
            {
                Source = NavigationViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(21498)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new MB_FpsModeConverter()
            });
        }
        
        /// <summary>
        /// Navigating handler. NavigationMode has the values New, Back, Forward and Refresh, and
        /// only New gets through, so content changes only through fresh navigations and never
        /// through the journal or a reload.
        /// </summary>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Example: a back request arrives as NavigationMode.Back. This check matches and
            // Cancel is set, so the frame keeps its current content.
            if (e.NavigationMode != NavigationMode.New)
            {
                // Navigating fires before any new content loads, so cancelling here leaves the
                // current page and the journal as they were.
                e.Cancel = true;
            }
        }
    }
}
