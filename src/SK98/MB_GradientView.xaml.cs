/*
 * Page for the gradient editor; it binds a shared view model and passes lifecycle and exit events
 * onward.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_GradientView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_GradientView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_GradientView()
        {
            InitializeComponent();
            // Context is the static Instance, so this page does not own its model.
            DataContext = MB_GradientViewModel.Instance;
            // Loaded and Unloaded can each fire repeatedly in WPF, so both commands must tolerate
            // repeat calls.
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // The enum is passed by name through ToString, so PageCmd receives a string.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
