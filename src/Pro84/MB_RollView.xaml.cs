/*
 * Four pages, one per lighting effect, share the same wiring. Each binds itself to a singleton
 * view model and passes its Loaded and Unloaded events to that model's commands. Once its entry
 * animation finishes, each runs the shared MixButtomViewModel page command with Constants.ZERO.
 * Because the view models are singletons, their state outlives any single page instance, so a page
 * that navigation creates again picks up the values the last one left.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// MB_RollView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_RollView : Page
    {
        public MB_RollView()
        {
            InitializeComponent();
            // This is set after InitializeComponent so the named elements already exist. Every
            // MB_RollView instance shares this one model.
            DataContext = MB_RollViewModel.Instance;
            // WPF can raise Loaded and Unloaded more than once for the same page, for example when
            // it is removed and added again, so these commands may run repeatedly for one
            // instance.
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 入场动画完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SB_RollEntered_Completed(object sender, EventArgs e)
        {
            // All four pages make this same call, passing Constants.ZERO whichever effect page
            // finished its entry.
            MixButtomViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }

    public partial class MB_StarView : Page
    {
        public MB_StarView()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 入场动画完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SB_StarEntered_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }

    public partial class MB_StreamView : Page
    {
        public MB_StreamView()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 入场动画完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SB_WindEntered_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }

    public partial class MB_WindView : Page
    {
        public MB_WindView()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// 入场动画完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SB_WindEntered_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }
}
