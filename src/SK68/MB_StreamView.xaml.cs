#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MB_StreamView
    /// </summary>
    public partial class MB_StreamView : Page {
        
        public MB_StreamView() {
            this.InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the storyboard started on Loaded ends, and passes "OPEN" to the MixButtom view
        /// model's PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
}
}
