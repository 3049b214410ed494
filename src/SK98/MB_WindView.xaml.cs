/*
 * Page for the wind editor that relays its lifecycle to the wind view model and its exit to the
 * bottom panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_WindView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WindView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_WindView()
        {
            InitializeComponent();
            // Uses the static Instance as context instead of a fresh model.
            DataContext = MB_WindViewModel.Instance;
            // LoadedCmd receives null and can run again whenever Loaded recurs.
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Exit completion is reported to MixButtomViewModel by enum name.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
