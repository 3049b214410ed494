/*
 * Code-behind for the combo-key media page. It binds to the CBKMediaViewModel singleton and relays
 * Loaded and Unloaded to its commands. When its storyboard completes, it hands control back to the
 * combo-key programming view model.
 */
using RenraDex.Keyboard.MixSe64;
using RenraDex.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// CBKMediaView64.xaml 的交互逻辑
    /// </summary>
    public partial class CBKMediaView : Page
    {
        public CBKMediaView()
        {
            this.InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }

        // 媒体控制
        #region
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // "OPEN" goes to the ComboKeyProgViewModel singleton, not to this page's own view
            // model.
            ComboKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
        #endregion
    }
}
