/*
 * Code-behind for a page bound to the CBKModViewModel singleton; Loaded and Unloaded run its
 * commands.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for CBKModView.xaml
    /// </summary>
    public partial class CBKModView : Page
    {
        public CBKModView()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
        /// <summary>
        /// When the page's storyboard finishes, this asks ComboKeyProgViewModel to close the
        /// sub-page.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            ComboKeyProgViewModel.Instance.PageCmd_Execute("CLOSE");
        }
    }
}
