/*
 * Code-behind for a page bound to the CBKTrigViewModel singleton; its storyboard end asks
 * ComboKeyProgViewModel to close the page, and its inner frame accepts only fresh navigations.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for CBKTrigView.xaml
    /// </summary>
    public partial class CBKTrigView : Page
    {
        public CBKTrigView()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            ComboKeyProgViewModel.Instance.PageCmd_Execute("CLOSE");
        }
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh navigations are cancelled, so the frame's journal cannot
            // swap the content; only NavigationMode.New gets through.
            if (e.NavigationMode != NavigationMode.New)
                e.Cancel = true;
        }
    }
}
