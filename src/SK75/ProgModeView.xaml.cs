/*
 * Hosts a page bound to the shared ProgModeViewModel singleton, running its load and unload
 * commands and sending OPEN to FullKeyProgViewModel when a storyboard completes.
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
    /// ProgModeView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgModeView : Page
    {
        public ProgModeView()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            // Unlike the unload command, the load command gets the gdMouse element from the XAML
            // as its parameter.
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void OnStoryboard1Completed(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
    }
}
