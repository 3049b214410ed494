/*
 * Ties the normally page to the MC_NormallyViewModel singleton, relays page load and unload to its
 * commands, keeps the cpNormally colour panel's selected brush in sync with the model, and hands a
 * fixed string to MixCircleViewModel's PageCmd when a storyboard completes.
 */
using ColorControl;using RenraDex.UserControl;using static ObfuscatorRuntime.HiddenStrings;using System;
using System.Diagnostics;using System.IO;using System.Windows;using System.Windows.Controls;
using System.Windows.Data;using System.Windows.Media;using System.Windows.Media.Imaging;
using System.Windows.Navigation;using System.Windows.Shapes;
namespace RenraDex.Keyboard.U87
{
    public partial class MC_NormallyView : Page
    {
        public MC_NormallyView()
        {
            InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);

            // Needs cpNormally, which InitializeComponent creates. Because Source is given
            // explicitly, DataContext plays no part here. Two-way with PropertyChanged sends every
            // brush choice at once to the property named by Get(20778).
            cpNormally.SetBinding(ColorControlPanel.SelectBrushProperty,new Binding(){Source=MC_NormallyViewModel.Instance,Path=new PropertyPath(Get(20778)),
            Mode=BindingMode.TwoWay,UpdateSourceTrigger=UpdateSourceTrigger.PropertyChanged});
        }

        private void Storyboard_Completed(object a, EventArgs b)
        {
            var _ = MixCircleViewModel.Instance;
            _.PageCmd.Execute(Get(16896));
        }
    }
}
