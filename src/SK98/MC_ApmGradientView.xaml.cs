/*
 * Page for the APM gradient editor; unlike the bottom-panel pages, it reports its exit to the
 * circle panel's view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MC_ApmGradientView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmGradientView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MC_ApmGradientView()
        {
            InitializeComponent();
            // Context is MC_ApmGradientViewModel's static Instance, not a new object.
            DataContext = MC_ApmGradientViewModel.Instance;
            // Loaded and Unloaded may fire more than once, so these commands can repeat.
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Uses MixCircleViewModel and MixCirclePageCmd, not the bottom panel's, so the circle
            // panel handles this close.
            MixCircleViewModel.Instance.PageCmd.Execute(MixCirclePageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
