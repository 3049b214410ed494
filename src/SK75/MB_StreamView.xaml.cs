using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.SK75 {
    /// <summary>
    /// The logic behind MB_StreamView page class.
    /// </summary>
    public partial class MB_StreamView : Page {
        public MB_StreamView() {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
            // Ties the picker's selected brush two-way to the stream view model's StreamColor, so
            // picking a colour writes it back at once rather than on focus loss.
            cpStream.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding() { Source = MB_StreamViewModel.Instance, Path = new PropertyPath(nameof(MB_StreamViewModel.Instance.StreamColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Fires once the 0.3 s fade-in started by Loaded finishes, so the parent page initialises
        /// only after the page is fully visible.
        /// </summary>
        private void AnimationStoryboard_Completed(object sender, EventArgs e) {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
