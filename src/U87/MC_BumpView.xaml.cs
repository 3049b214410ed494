/*
 * Binds the bump page to the MC_BumpViewModel singleton, forwards Loaded and Unloaded to its
 * commands, syncs the cpBump colour panel's selected brush with the model, and sends a fixed
 * string to MixCircleViewModel's PageCmd once a storyboard completes.
 */
using ColorControl;using RenraDex.UserControl;using static ObfuscatorRuntime.HiddenStrings;using System;
using System.Diagnostics;using System.IO;using System.Windows;using System.Windows.Controls;
using System.Windows.Data;using System.Windows.Media;using System.Windows.Media.Imaging;
using System.Windows.Navigation;using System.Windows.Shapes;
namespace RenraDex.Keyboard.U87
{
    public partial class MC_BumpView : Page
    {
        public MC_BumpView()
        {
            InitializeComponent();
            DataContext = MC_BumpViewModel.Instance;
            Loaded += (s, e) => MC_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BumpViewModel.Instance.UnloadedCmd.Execute(null);
            // cpBump is assigned by InitializeComponent, so the binding is set afterwards. With an
            // explicit Source and TwoWay mode, brushes picked on the panel update the model
            // property named by Get(112630) immediately, and that property feeds back into the
            // panel.
            cpBump.SetBinding(ColorControlPanel.SelectBrushProperty,new Binding(){Source=MC_BumpViewModel.Instance,Path=new PropertyPath(Get(112630)),
            Mode=BindingMode.TwoWay,UpdateSourceTrigger=UpdateSourceTrigger.PropertyChanged});
        }

        private void Storyboard_Completed(object a, EventArgs b)
        {
            var _ = MixCircleViewModel.Instance;
            _.PageCmd.Execute(Get(16896));
        }
    }
}
