/*
 * Page for the ripple editor; it binds the ripple view model and reports the end of its exit
 * animation to the bottom panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_RippleView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_RippleView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_RippleView()
        {
            InitializeComponent();
            // The static Instance is used directly rather than a model built per page.
            DataContext = MB_RippleViewModel.Instance;
            // LoadedCmd and UnloadedCmd take no parameter, so null is passed.
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Reports SUB_CLOSE_OVER by name through MixButtomViewModel's PageCmd.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
