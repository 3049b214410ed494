/*
 * Page that shows the shared MB_WvViewModel instance, runs its load and unload commands as the
 * page enters and leaves view, and sends "OPEN" to the mix-button page command when its storyboard
 * completes.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75 {
    /// <summary>
    /// The logic behind MB_WvView page class.
    /// </summary>
    public partial class MB_WvView : Page {
        public MB_WvView() {
            InitializeComponent();
            DataContext = MB_WvViewModel.Instance;
            // Every page instance drives the same singleton, so each load and unload acts on
            // shared state.
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void AnimationStoryboard_Completed(object sender, EventArgs e) {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
