using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75 {
    /// <summary>
    /// The logic behind MB_WvView page class.
    /// </summary>
    public partial class MB_WvView : Page {
        public MB_WvView() {
            InitializeComponent();
        }

        /// <summary>
        /// Parent initialisation waits for the 0.3 s fade-in started on Loaded to end.
        /// </summary>
        private void AnimationStoryboard_Completed(object sender, EventArgs e) {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
