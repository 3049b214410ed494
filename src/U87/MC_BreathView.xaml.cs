/*
 * Connects the breath page to the MC_BreathViewModel singleton, forwarding page load and unload to
 * its LoadedCmd and UnloadedCmd. The cpBreath colour panel shares its selected brush with the
 * model through a two-way binding, and a completed storyboard passes a fixed string to
 * MixCircleViewModel's PageCmd.
 */
using ColorControl;using RenraDex.UserControl;using static ObfuscatorRuntime.HiddenStrings;using System;
using System.Diagnostics;using System.IO;using System.Windows;using System.Windows.Controls;
using System.Windows.Data;using System.Windows.Media;using System.Windows.Media.Imaging;
using System.Windows.Navigation;using System.Windows.Shapes;
namespace RenraDex.Keyboard.U87
{
    public partial class MC_BreathView : Page
    {
        public MC_BreathView()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
            // Must come after InitializeComponent, which creates cpBreath. Because Source is set
            // directly, a later DataContext change leaves this binding alone. Each brush change on
            // the panel is written back at once to the property named by Get(22530).
            cpBreath.SetBinding(ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MC_BreathViewModel.Instance,
                Path = new PropertyPath(Get(22530)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Storyboard_Completed(object a, EventArgs b)
        {
            var _ = MixCircleViewModel.Instance;
            _.PageCmd.Execute(Get(16896));
        }
    }
}
