/*
 * Hosts the effect-selection page for this keyboard: the page's own XAML bindings resolve against
 * the shared MixButtomViewModel singleton, while the code-behind wires its controls to the
 * NavigationViewModel singleton. A brightness slider is bound two-way to Bright. Each effect
 * button's IsActived flag is bound one-way to the same CurrentMixButtom value, each through its
 * own converter, so one change of the current mode re-evaluates every button. Page lifetime is
 * forwarded to the view model through its Loaded and Unloaded commands. Frm_Navigating lets an
 * inner navigation proceed only when it is a new navigation, so journal moves are refused.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// MixButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class MixButtomView : Page
    {
        /// <summary>
        /// Builds the page in a fixed order: the named controls first, then the data context,
        /// lifetime hooks, and all the code-behind bindings. Every instance of this page shares the
        /// same two view model singletons, so state changed on one instance is seen by all of them.
        /// </summary>
        public MixButtomView()
        {
            // Must run first, because the fields used below, such as sldBright and each btnMB_
            // button, are assigned from the XAML here; calling SetBinding before it would use null
            // fields.
            InitializeComponent();
            // Only bindings without an explicit Source use this context; every SetBinding below
            // names NavigationViewModel.Instance directly, so they ignore it.
            DataContext = MixButtomViewModel.Instance;
            // WPF can raise Loaded again whenever the page re-enters the visual tree, so LoadedCmd
            // may run several times for one page object. Each run is paired with the UnloadedCmd
            // below.
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            // Pairs with LoadedCmd above. The lambdas keep only the singleton, which is read on
            // each event rather than captured at construction.
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);

            // Two-way, so a brightness changed in the view model moves the slider, and each slider
            // step is written to Bright as it happens. Source holds the Instance object present
            // now; if Instance were replaced later, this slider would stay on the old one.
            sldBright.SetBinding(Slider.ValueProperty,
                                  new Binding
                                  {
                                      Source = NavigationViewModel.Instance,
                                      Path = new PropertyPath("Bright"),
                                      Mode = BindingMode.TwoWay,
                                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                  });

            // One-way because the button only shows the mode and never writes CurrentMixButtom
            // back. For that reason the UpdateSourceTrigger setting here and on the following
            // buttons has no effect, since it only governs target-to-source updates.
            // MB_EqSpecModeConverter turns the current CurrentMixButtom value into this button's
            // IsActived flag.
            btnMB_Eq.SetBinding(UserControl.ImageButton.IsActivedProperty,
                                  new Binding
                                  {
                                      Source = NavigationViewModel.Instance,
                                      Path = new PropertyPath("CurrentMixButtom"),
                                      Mode = BindingMode.OneWay,
                                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                      Converter = new MB_EqSpecModeConverter()
                                  });

            // Same source and path as the Eq binding; only the converter differs. Whenever
            // CurrentMixButtom raises a change, WPF runs every one of these converters again, and
            // each one decides the flag for its own button.
            btnMB_Associate.SetBinding(UserControl.ImageButton.IsActivedProperty,
                                 new Binding
                                 {
                                     Source = NavigationViewModel.Instance,
                                     Path = new PropertyPath("CurrentMixButtom"),
                                     Mode = BindingMode.OneWay,
                                     UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                     Converter = new MB_AssociateModeConverter()
                                 });


            // Each button gets a fresh converter object, so the converters share no state through
            // this page.
            btnMB_Breath.SetBinding(UserControl.ImageButton.IsActivedProperty,
                                 new Binding
                                 {
                                     Source = NavigationViewModel.Instance,
                                     Path = new PropertyPath("CurrentMixButtom"),
                                     Mode = BindingMode.OneWay,
                                     UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                     Converter = new MB_BreathModeConverter()
                                 });

            // Adding an effect means repeating this shape with its own converter. The control must
            // carry the matching x:Name in the XAML, or the btnMB_ field does not exist and the
            // build fails.
            btnMB_Stream.SetBinding(UserControl.ImageButton.IsActivedProperty,
                                new Binding
                                {
                                    Source = NavigationViewModel.Instance,
                                    Path = new PropertyPath("CurrentMixButtom"),
                                    Mode = BindingMode.OneWay,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                    Converter = new MB_StreamModeConverter()
                                });


            // Follows the same pattern; which buttons end up active together depends entirely on
            // the converters' results for the one shared CurrentMixButtom value.
            btnMB_Star.SetBinding(UserControl.ImageButton.IsActivedProperty,
                                new Binding
                                {
                                    Source = NavigationViewModel.Instance,
                                    Path = new PropertyPath("CurrentMixButtom"),
                                    Mode = BindingMode.OneWay,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                    Converter = new MB_StarModeConverter()
                                });

            // The path is a string resolved at run time, so a misspelt "CurrentMixButtom" compiles
            // fine. The button would simply stay at its default IsActived value, and the only sign
            // would be a binding trace message.
            btnMB_Gradient.SetBinding(UserControl.ImageButton.IsActivedProperty,
                              new Binding
                              {
                                  Source = NavigationViewModel.Instance,
                                  Path = new PropertyPath("CurrentMixButtom"),
                                  Mode = BindingMode.OneWay,
                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                  Converter = new MB_GradientModeConverter()
                              });

            btnMB_Normally.SetBinding(UserControl.ImageButton.IsActivedProperty,
                              new Binding
                              {
                                  Source = NavigationViewModel.Instance,
                                  Path = new PropertyPath("CurrentMixButtom"),
                                  Mode = BindingMode.OneWay,
                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                  Converter = new MB_NormallyModeConverter()
                              });

            btnMB_Roll.SetBinding(UserControl.ImageButton.IsActivedProperty,
                            new Binding
                            {
                                Source = NavigationViewModel.Instance,
                                Path = new PropertyPath("CurrentMixButtom"),
                                Mode = BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                Converter = new MB_RollModeConverter()
                            });

            btnMB_Ripple.SetBinding(UserControl.ImageButton.IsActivedProperty,
                             new Binding
                             {
                                 Source = NavigationViewModel.Instance,
                                 Path = new PropertyPath("CurrentMixButtom"),
                                 Mode = BindingMode.OneWay,
                                 UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                 Converter = new MB_RippleModeConverter()
                             });

            // Like the bindings above, this one holds the Instance object present at construction.
            // If NavigationViewModel.Instance were replaced later, these buttons would keep
            // following the old object.
            btnMB_Wind.SetBinding(UserControl.ImageButton.IsActivedProperty,
                            new Binding
                            {
                                Source = NavigationViewModel.Instance,
                                Path = new PropertyPath("CurrentMixButtom"),
                                Mode = BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                Converter = new MB_WindModeConverter()
                            });

            btnMB_Wave.SetBinding(UserControl.ImageButton.IsActivedProperty,
                            new Binding
                            {
                                Source = NavigationViewModel.Instance,
                                Path = new PropertyPath("CurrentMixButtom"),
                                Mode = BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                Converter = new MB_WaveModeConverter()
                            });

            btnMB_Ladder.SetBinding(UserControl.ImageButton.IsActivedProperty,
                             new Binding
                             {
                                 Source = NavigationViewModel.Instance,
                                 Path = new PropertyPath("CurrentMixButtom"),
                                 Mode = BindingMode.OneWay,
                                 UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                 Converter = new MB_LadderModeConverter()
                             });

            btnMB_Rain.SetBinding(UserControl.ImageButton.IsActivedProperty,
                            new Binding
                            {
                                Source = NavigationViewModel.Instance,
                                Path = new PropertyPath("CurrentMixButtom"),
                                Mode = BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                Converter = new MB_RainModeConverter()
                            });


            // Order of these SetBinding calls does not matter; each one is independent and only
            // reads CurrentMixButtom.
            btnMB_Cross.SetBinding(UserControl.ImageButton.IsActivedProperty,
                           new Binding
                           {
                               Source = NavigationViewModel.Instance,
                               Path = new PropertyPath("CurrentMixButtom"),
                               Mode = BindingMode.OneWay,
                               UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                               Converter = new MB_CrossModeConverter()
                           });

            btnMB_Bump.SetBinding(UserControl.ImageButton.IsActivedProperty,
                          new Binding
                          {
                              Source = NavigationViewModel.Instance,
                              Path = new PropertyPath("CurrentMixButtom"),
                              Mode = BindingMode.OneWay,
                              UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                              Converter = new MB_BumpModeConverter()
                          });


            // Wv is bound the same way as the rest; only its converter tells it apart from the
            // other buttons.
            btnMB_Wv.SetBinding(UserControl.ImageButton.IsActivedProperty,
                         new Binding
                         {
                             Source = NavigationViewModel.Instance,
                             Path = new PropertyPath("CurrentMixButtom"),
                             Mode = BindingMode.OneWay,
                             UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                             Converter = new MB_WvModeConverter()
                         });


            btnMB_Rotation.SetBinding(UserControl.ImageButton.IsActivedProperty,
                      new Binding
                      {
                          Source = NavigationViewModel.Instance,
                          Path = new PropertyPath("CurrentMixButtom"),
                          Mode = BindingMode.OneWay,
                          UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                          Converter = new MB_RotationModeConverter()
                      });

            btnMB_Blink.SetBinding(UserControl.ImageButton.IsActivedProperty,
                    new Binding
                    {
                        Source = NavigationViewModel.Instance,
                        Path = new PropertyPath("CurrentMixButtom"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Converter = new MB_BlinkModeConverter()
                    });

            btnMB_Donut.SetBinding(UserControl.ImageButton.IsActivedProperty,
                    new Binding
                    {
                        Source = NavigationViewModel.Instance,
                        Path = new PropertyPath("CurrentMixButtom"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Converter = new MB_DonutModeConverter()
                    });

            btnMB_Love.SetBinding(UserControl.ImageButton.IsActivedProperty,
                        new Binding
                        {
                            Source = NavigationViewModel.Instance,
                            Path = new PropertyPath("CurrentMixButtom"),
                            Mode = BindingMode.OneWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                            Converter = new MB_LoveModeConverter()
                        });

            btnMB_Helix.SetBinding(UserControl.ImageButton.IsActivedProperty,
                    new Binding
                    {
                        Source = NavigationViewModel.Instance,
                        Path = new PropertyPath("CurrentMixButtom"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Converter = new MB_HelixModeConverter()
                    });

            btnMB_Moba.SetBinding(UserControl.ImageButton.IsActivedProperty,
                    new Binding
                    {
                        Source = NavigationViewModel.Instance,
                        Path = new PropertyPath("CurrentMixButtom"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Converter = new MB_MobaModeConverter()
                    });

            // Last of the mode buttons. Once the constructor returns, every btnMB_ button follows
            // CurrentMixButtom without further code-behind.
            btnMB_Fps.SetBinding(UserControl.ImageButton.IsActivedProperty,
                    new Binding
                    {
                        Source = NavigationViewModel.Instance,
                        Path = new PropertyPath("CurrentMixButtom"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Converter = new MB_FpsModeConverter()
                    });
        }

        /// <summary>
        /// Guards navigations raised with NavigatingCancelEventArgs, as wired from the XAML. Only a
        /// navigation with NavigationMode.New is allowed through; Back, Forward and Refresh are all
        /// cancelled. For example, a mouse or keyboard back command arrives as NavigationMode.Back,
        /// sets e.Cancel, and leaves the current content in place, so the journal can never move
        /// the user to an earlier page.
        /// </summary>
        private void Frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Setting Cancel here stops the navigation before any content changes, so the current
            // content stays as it was.
            if (e.NavigationMode != NavigationMode.New) { e.Cancel = true; }
        }
    }
}
