#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MC_ApmGradientView
    /// </summary>
    public partial class MC_ApmGradientView : Page {
        
        public MC_ApmGradientView() {
            this.InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the Loaded storyboard ends, and passes "OPEN" to the MixCircle view model's
        /// PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
}
}
