/*
 * Code-behind for a page bound to the CBKMediaViewModel singleton; Loaded and Unloaded run its
 * commands.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for CBKMediaView.xaml
    /// </summary>
    public partial class CBKMediaView : Page
    {
        public CBKMediaView()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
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
