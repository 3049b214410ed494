/*
 * Wires the gradient page to the shared MC_GradientViewModel singleton, forwards load and unload
 * to its commands, and sends "OPEN" to MixCircleViewModel when the storyboard finishes.
 */
using ColorControl;
using RenraDex.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// 渐变
    /// </summary>
    public partial class MC_GradientView : Page
    {
        public MC_GradientView()
        {
            InitializeComponent();
            DataContext = MC_GradientViewModel.Instance;
            Loaded += (s, e) => MC_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_GradientViewModel.Instance.UnloadedCmd.Execute(null);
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
