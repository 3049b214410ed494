#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MB_RippleView
    /// </summary>
    public partial class MB_RippleView : Page {
        
        public MB_RippleView() {
            this.InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the storyboard started on Loaded ends, and passes "OPEN" to the parent
        /// MixButtom view model's PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
}
}
