/*
 * Hosts the MixTop page, with the MixTopViewModel singleton as data context and lifecycle handler,
 * while its brightness slider writes to NavigationViewModel. The hosted frame accepts only fresh
 * navigations, so its journal never moves the content back or forward.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// MixTopView.xaml 的交互逻辑
    /// </summary>
    public partial class MixTopView : Page
    {
        public MixTopView()
        {
            this.InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            // Unlike the other pages, Loaded hands the gdKB element to the view model as the
            // command parameter instead of null.
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKB);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
            this.sldBright.SetBinding(RangeBase.ValueProperty, new Binding("Bright") {
                Source = NavigationViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh navigations are cancelled; only explicit Navigate calls
            // (mode New) can change the frame's content.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
