/*
 * Binds the blink page to the MC_BlinkViewModel singleton, routes Loaded and Unloaded to its
 * commands, keeps the cpBlink colour panel's selected brush in sync with the model, and sends a
 * fixed string to MixCircleViewModel's PageCmd after a storyboard finishes.
 */
using ColorControl;using RenraDex.UserControl;using static ObfuscatorRuntime.HiddenStrings;using System;
using System.Diagnostics;using System.IO;using System.Windows;using System.Windows.Controls;
using System.Windows.Data;using System.Windows.Media;using System.Windows.Media.Imaging;
using System.Windows.Navigation;using System.Windows.Shapes;
namespace RenraDex.Keyboard.U87
{
    public partial class MC_BlinkView : Page
    {
        public MC_BlinkView()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
            // cpBlink exists only after InitializeComponent, so this must follow it. The explicit
            // Source makes the binding independent of DataContext, and TwoWay plus PropertyChanged
            // pushes each newly selected brush straight into the model property named by
            // Get(33170).
            cpBlink.SetBinding(ColorControlPanel.SelectBrushProperty,new Binding(){Source=MC_BlinkViewModel.Instance,Path=new PropertyPath(Get(33170)),
            Mode=BindingMode.TwoWay,UpdateSourceTrigger=UpdateSourceTrigger.PropertyChanged}); 
        }

        private void Storyboard_Completed(object a, EventArgs b)
        {
            var _ = MixCircleViewModel.Instance;
            _.PageCmd.Execute(Get(16896));
        }
    }
}
