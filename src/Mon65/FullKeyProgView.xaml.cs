/*
 * Code-behind for the full-key programming page. It binds to the shared FullKeyProgViewModel and
 * hands the gdKeys grid to LoadedCmd. It ties the delay slider to GotoPageDelay on the navigation
 * model's FullKeyMode entry, and it lets the page's frame accept only new navigations.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// FullKeyProgView.xaml 的交互逻辑
    /// </summary>
    public partial class FullKeyProgView : Page
    {
        public FullKeyProgView()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            // gdKeys goes in as the command parameter, so the view model gets the key grid element
            // each time the page loads.
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);

            // The source is NavigationViewModel, not this page's DataContext. TwoWay with
            // PropertyChanged writes each slider move into GotoPageDelay at once.
            sldDelay.SetBinding(Slider.ValueProperty,
                new Binding()
                {
                    Source = NavigationViewModel.Instance,
                    Path = new System.Windows.PropertyPath("PageViews[FullKeyMode].viewModel.GotoPageDelay"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                }
            );
        }

        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh are all cancelled, so the frame's journal can't move it to
            // an earlier page. Only fresh navigations go through.
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
