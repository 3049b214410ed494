/*
 * Code-behind for the combo-key modifier page. It binds to the CBKModViewModel singleton and
 * relays Loaded and Unloaded to its commands. A completed storyboard passes control back to the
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
    /// CBKModView64.xaml 的交互逻辑
    /// </summary>
    public partial class CBKModView : Page
    {
        public CBKModView()
        {
            this.InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }

        // 编配组合键-修饰键
        #region
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The command goes to the ComboKeyProgViewModel singleton rather than to
            // CBKModViewModel.
            ComboKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
        #endregion
    }
}
