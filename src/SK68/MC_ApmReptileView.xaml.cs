#pragma warning disable CS1591

namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MC_ApmReptileView
    /// </summary>
    public partial class MC_ApmReptileView : Page {

        /// <summary>
        /// Runs when the Loaded storyboard ends, and passes "OPEN" to the MixCircle view model's
        /// PageCmd.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) =>
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");

        public MC_ApmReptileView()
        {
            this.InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
            // Bound to the shared Instance rather than DataContext. TwoWay with PropertyChanged
            // writes each colour picked straight into the colour property, and its changes redraw the panel.
            this.cpApmReptile.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding
            {
                Source = MC_ApmReptileViewModel.Instance,
                Path = new PropertyPath(nameof(MC_ApmReptileViewModel.Instance.ApmReptileColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
}
}
