/*
 * Code-behind for a page that takes the static SyncDeviceViewModel.Instance as its DataContext and
 * runs that view model's LoadedCmd and UnloadedCmd, with a null parameter, whenever the page loads
 * or unloads.
 */
using RenraDex.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.LightSync
{
    /// <summary>
    /// SyncDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class SyncDeviceView : Page
    {
        public SyncDeviceView()
        {
            InitializeComponent();
            DataContext = SyncDeviceViewModel.Instance;
            Loaded += (s, e) => SyncDeviceViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => SyncDeviceViewModel.Instance.UnloadedCmd.Execute(null);
        }

        #region Storyboard Completed Event
        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
        }
        #endregion
    }
}
