#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MB_WindView
    /// </summary>
    public partial class MB_WindView : Page {
        
        public MB_WindView() {
            this.InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the Loaded storyboard ends, and passes "OPEN" to the MixButtom view model's
        /// PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
}
}
