/*
 * Code-behind for a WPF page that uses the MB_RippleViewModel singleton as its data context and
 * runs its LoadedCmd and UnloadedCmd as the page loads and unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.UserControl;
using RenraDex.Util;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// 用户控件 MB_RippleView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_RippleView : Page
    {
        public MB_RippleView()
        {
            InitializeComponent();
            // The view model is a singleton, so its state is shared by every instance of this
            // page.
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);

        }

        /// <summary>
        /// When the storyboard ends, passes the SimpleUtil.QString(16896) key to
        /// MixButtomViewModel's page command.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(SimpleUtil.QString(16896));
        }
    }
}
