/*
 * Page for the star editor, wiring the star view model to its lifecycle and its exit to the bottom
 * panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_StarView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StarView : Page
    {
        /// <summary>
        /// Sets context and subscribes load and unload to the static Instance's commands.
        /// </summary>
        public MB_StarView()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            // Loaded can recur in WPF, so LoadedCmd may execute more than once.
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Reports SUB_CLOSE_OVER by name to MixButtomViewModel.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
