using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.SK75 {
    /// <summary>
    /// The logic behind MB_WaveView page class.
    /// </summary>
    public partial class MB_WaveView : Page {
        public MB_WaveView() {
            InitializeComponent();
            DataContext = MB_WaveViewModel.Instance;
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);
            // Two-way binding to the wave view model's WaveColor; each picker change updates the
            // source immediately.
            cpWave.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding() { Source = MB_WaveViewModel.Instance, Path = new PropertyPath(nameof(MB_WaveViewModel.Instance.WaveColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Runs after the fade-in ends, so the parent initialises only once this page is shown.
        /// </summary>
        private void AnimationStoryboard_Completed(object sender, EventArgs e) {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
