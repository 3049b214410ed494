/*
 * Code-behind for a page that uses the shared MB_RollViewModel singleton as its data source, runs
 * that model's commands on the page's Loaded and Unloaded events, and tells the mix-bottom model
 * to OPEN when an animation completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MB_RollView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_RollView : Page
    {
        public MB_RollView()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// When the half-second fade finishes, PageCmd gets OPEN.
        /// </summary>
        private void gdMB_Completeed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
