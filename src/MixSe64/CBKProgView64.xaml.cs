/*
 * Code-behind for the combo-key programming sub-page. It binds to the CBKProgViewModel singleton,
 * gives that view model the page's key grid when the page loads, and returns to the combo-key page
 * when the storyboard completes.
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
    /// CBKProgView64.xaml 的交互逻辑
    /// </summary>
    public partial class CBKProgView : Page
    {
        public CBKProgView()
        {
            this.InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            // gdKeys, the key grid named in the XAML, is the parameter of LoadedCmd, so the view
            // model gets the grid element itself. Unloaded passes null.
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
        #region 触发-响应 
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The empty storyboard starts on Page.Loaded. It reopens the combo key page.
            ComboKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
        #endregion
    }
}
