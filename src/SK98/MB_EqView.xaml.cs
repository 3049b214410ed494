/*
 * Page for one lighting-mode editor that hands its load, unload and exit-animation end to view
 * models.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_EqView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_EqView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_EqView()
        {
            InitializeComponent();
            // Uses the view model's static Instance as context instead of creating a new model.
            DataContext = MB_EqViewModel.Instance;
            // WPF can raise Loaded again when the page re-enters the tree, so LoadedCmd may run
            // more than once.
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Sends SUB_CLOSE_OVER, as its enum name, to the bottom panel's PageCmd.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
