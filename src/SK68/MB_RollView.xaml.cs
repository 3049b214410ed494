#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MB_RollView
    /// </summary>
    public partial class MB_RollView : Page {
        
        public MB_RollView() {
            this.InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the Loaded storyboard ends, and passes "OPEN" to the MixButtom view model's
        /// PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
}
}
