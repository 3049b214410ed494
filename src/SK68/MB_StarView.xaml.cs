#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MB_StarView
    /// </summary>
    public partial class MB_StarView : Page {
        
        public MB_StarView() {
            this.InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the Loaded storyboard ends, and passes "OPEN" to the MixButtom view model's
        /// PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
}
}
