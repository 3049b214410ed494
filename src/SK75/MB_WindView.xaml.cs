using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.SK75 {
    /// <summary>
    /// The logic behind MB_WindView page class.
    /// </summary>
    public partial class MB_WindView : Page {
        public MB_WindView() {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
            // Two-way binding to the wind view model's WindColor; each picker change updates the
            // source immediately.
            cpWind.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding() { Source = MB_WindViewModel.Instance, Path = new PropertyPath(nameof(MB_WindViewModel.Instance.WindColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Runs after the fade-in ends, so the parent initialises only once this page is shown.
        /// </summary>
        private void AnimationStoryboard_Completed(object sender, EventArgs e) {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
