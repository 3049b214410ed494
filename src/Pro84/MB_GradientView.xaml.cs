/*
 * Code-behind for a WPF page that uses the MB_GradientViewModel singleton as its data context and
 * runs its LoadedCmd and UnloadedCmd with the page's Loaded and Unloaded events.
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
    /// 用户控件 MB_GradientView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_GradientView : Page
    {
        public MB_GradientView()
        {
            InitializeComponent();
            // Since the view model is a singleton, every instance of this page shares its state.
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// On storyboard completion, hands the SimpleUtil.QString(16896) key to
        /// MixButtomViewModel's page command.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(SimpleUtil.QString(16896));
        }
    }
}
