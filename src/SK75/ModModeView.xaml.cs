/*
 * Hosts a page bound to the shared ModModeViewModel singleton, forwarding its load and unload
 * events to that model's commands and sending OPEN to FullKeyProgViewModel when a storyboard
 * completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// ModModeView.xaml 的交互逻辑
    /// </summary>
    public partial class ModModeView : Page
    {
        public ModModeView()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            // Loaded can fire again after the page is navigated back to, so the load command may
            // run more than once per instance.
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void OnStoryboard1Completed(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
    }
}
