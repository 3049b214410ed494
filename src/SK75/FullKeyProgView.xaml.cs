/*
 * Code-behind for the full-key programming page: it binds the page to the FullKeyProgViewModel
 * singleton and passes the gdKB grid to its load command. It also binds txtWinLock's Visibility
 * one-way to NavigationViewModel.IsWinLock, where false becomes Collapsed through
 * BooleanToVisibilityConverter.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for FullKeyProgView.xaml
    /// </summary>
    public partial class FullKeyProgView : Page
    {
        public FullKeyProgView()
        {
            // The Win+Lock label is shown only while NavigationViewModel reports the Win key locked.
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKB);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
            // Win+Lock灯功能对应部分
            txtWinLock.SetBinding(VisibilityProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.IsWinLock)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BooleanToVisibilityConverter()
            });
        }
        /// <summary>
        /// The inner frame refuses Back, Forward and Refresh, so its content changes only through
        /// new navigations.
        /// </summary>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
                e.Cancel = true;
        }
    }
}
