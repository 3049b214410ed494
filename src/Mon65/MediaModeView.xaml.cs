/*
 * Code-behind for the media-mode page. It binds to the shared MediaModeViewModel and runs its
 * Loaded and Unloaded commands. jumpOut has FullKeyProgViewModel page to NAV_PARENT.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// MediaModeView.xaml 的交互逻辑
    /// </summary>
    public partial class MediaModeView : Page
    {
        public MediaModeView()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }

        void jumpOut(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
