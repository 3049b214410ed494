/*
 * Code-behind for a page bound to the CBKProgViewModel singleton, whose storyboard end asks
 * ComboKeyProgViewModel to close the page.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for CBKProgView.xaml
    /// </summary>
    public partial class CBKProgView : Page
    {
        public CBKProgView()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            // Passes the gdMouse element to the load command, where most sibling pages pass null.
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            ComboKeyProgViewModel.Instance.PageCmd_Execute("CLOSE");
        }
    }
}
