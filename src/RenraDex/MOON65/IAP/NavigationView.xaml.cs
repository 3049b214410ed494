using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RenraDex.MOON65.IAP;

namespace RenraDex.MOON65.IAP
{
    /// <summary>
    /// NavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationView : Page
    {
        /// <summary>
        /// 初始化NavigationView
        /// </summary>
        public NavigationView()
        {
            // Builds the page from its XAML, including the sbHomeOut storyboard whose Completed
            // handler is wired up there, so the handler only fires after this runs.
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Leaves the page through its exit storyboard.
        /// </summary>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            ((Storyboard)Resources["sbHomeOut"]).Begin();
        }

        /// <summary>
        /// 退出动画完成后切换到主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sbHomeOut_Completed(object sender, EventArgs e)
        {
            /// 调用 切换主界面调用的方法
            MainWindowViewModel.Instance.PageCmd.Execute(Pages.Home);
        }

    }
}
