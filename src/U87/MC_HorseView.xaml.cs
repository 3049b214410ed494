/*
 * Connects the horse page to the MC_HorseViewModel singleton and relays page load and unload to
 * its LoadedCmd and UnloadedCmd. The cpHorse colour panel's selected brush is bound both ways to
 * the model, and when a storyboard completes a fixed string goes to MixCircleViewModel's PageCmd.
 */
using ColorControl;using RenraDex.UserControl;using static ObfuscatorRuntime.HiddenStrings;using System;
using System.Diagnostics;using System.IO;using System.Windows;using System.Windows.Controls;
using System.Windows.Data;using System.Windows.Media;using System.Windows.Media.Imaging;
using System.Windows.Navigation;using System.Windows.Shapes;
namespace RenraDex.Keyboard.U87
{
    public partial class MC_HorseView : Page
    {
        public MC_HorseView()
        {
            InitializeComponent();
            DataContext = MC_HorseViewModel.Instance;
            Loaded += (s, e) => MC_HorseViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_HorseViewModel.Instance.UnloadedCmd.Execute(null);
            // Placed after InitializeComponent because cpHorse is created there. Setting Source
            // explicitly means the binding does not follow DataContext. PropertyChanged as the
            // trigger copies every brush selection into the property named by Get(116960) without
            // waiting for focus loss.
            cpHorse.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MC_HorseViewModel.Instance,
                Path = new PropertyPath(Get(116960)),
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
