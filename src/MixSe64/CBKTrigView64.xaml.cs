/*
 * Code-behind for the combo-key trigger page. It binds to the CBKTrigViewModel singleton and
 * relays Loaded and Unloaded to its commands. A completed storyboard returns control to the
 * combo-key programming view model. The inner frame, which chooses between macro and media
 * triggers, accepts only new navigations.
 */
using RenraDex.Keyboard.MixSe64;
using RenraDex.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// CBKTrigView64.xaml 的交互逻辑
    /// </summary>
    public partial class CBKTrigView : Page
    {
        public CBKTrigView()
        {
            this.InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
        #region 触发-响应
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // "OPEN" is sent to the ComboKeyProgViewModel singleton, the parent page's view model.
            ComboKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
        #endregion

        # region 选择触发类型，宏触发或者媒体触发
        private void frm_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh navigations are cancelled. Pressing Back, for example,
            // gives NavigationMode.Back, and the frame stays on its current content. Only explicit
            // new navigations go through.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
        #endregion
    }
}
