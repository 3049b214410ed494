#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MC_ApmStreamView
    /// </summary>
    public partial class MC_ApmStreamView : Page {
        
        public MC_ApmStreamView() {
            this.InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the storyboard started on Loaded ends, and passes "OPEN" to the MixCircle view
        /// model's PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
}
}
