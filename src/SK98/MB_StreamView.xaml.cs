/*
 * Page for the stream editor; it binds the stream view model and forwards lifecycle and
 * exit-animation completion.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_StreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StreamView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_StreamView()
        {
            InitializeComponent();
            // Context is the static Instance rather than a model created here.
            DataContext = MB_StreamViewModel.Instance;
            // WPF may raise Loaded and Unloaded repeatedly, so both commands can run several
            // times.
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Passes the enum's name to the bottom panel's PageCmd, which takes a string.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
