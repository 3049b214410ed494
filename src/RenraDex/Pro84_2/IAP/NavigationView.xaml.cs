/*
 * Code-behind for the navigation page. It binds the page to the shared navigation view model and
 * forwards load and unload events to that model's commands. When a storyboard's Completed event
 * fires, it asks the main window view model to show this page.
 */
using RenraDex.Pro84_2.IAP.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Pro84_2.IAP
{
    /// <summary>
    /// 导航界面
    /// </summary>
    public partial class NavigationView : Page
    {
        #region  构造函数
        public NavigationView()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so this shared instance replaces any DataContext
            // set in markup.
            DataContext = NavigationViewModel.Instance;
            // Both commands get a null parameter, and they run on every load or unload, not only
            // the first.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }
        #endregion



        private void Sboard_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute(Ppm.Page.NavigationView);
        }
    }
}
