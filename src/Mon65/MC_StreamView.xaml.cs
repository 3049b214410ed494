/*
 * Wires the stream page to the shared MC_StreamViewModel singleton, forwards load and unload to
 * its commands, and sends "OPEN" to MixCircleViewModel when the storyboard finishes.
 */
using ColorControl;
using RenraDex.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// 流光
    /// </summary>
    public partial class MC_StreamView : Page
    {
        public MC_StreamView()
        {
            InitializeComponent();
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
  

        /// <summary>
        /// Ignores sender and args; its only effect is the "OPEN" command on MixCircleViewModel.
        /// </summary>
        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
