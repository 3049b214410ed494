/*
 * Page for the roll editor: it sets the roll view model as context and relays load, unload and
 * exit completion.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_RollView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_RollView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_RollView()
        {
            InitializeComponent();
            // Context comes from the static Instance, not a fresh object.
            DataContext = MB_RollViewModel.Instance;
            // These handlers stay subscribed for the page's lifetime and may run on every load and
            // unload.
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Exit completion goes to the bottom panel's PageCmd as a string.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
