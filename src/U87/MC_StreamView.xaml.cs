/*
 * Connects the stream page to the MC_StreamViewModel singleton, forwarding page load and unload to
 * its commands, and hands a fixed string to MixCircleViewModel's PageCmd after a storyboard
 * finishes.
 */
using ColorControl;using static ObfuscatorRuntime.HiddenStrings;using System;
using System.Diagnostics;using System.IO;using System.Windows;using System.Windows.Controls;
using System.Windows.Data;using System.Windows.Media;using System.Windows.Media.Imaging;
using System.Windows.Navigation;using System.Windows.Shapes;
namespace RenraDex.Keyboard.U87
{
    public partial class MC_StreamView : Page
    {
        public MC_StreamView()
        {
            InitializeComponent();
            // Every MC_StreamView instance shares this one model, so state set through one page
            // survives into the next.
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            // Execute receives null because neither command takes a parameter here.
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Storyboard_Completed(object a, EventArgs b)
        {
            var _ = MixCircleViewModel.Instance;
            _.PageCmd.Execute(Get(16896));
        }
    }
}
