/*
 * Code-behind for the area colour page: it takes the shared ME_AreaViewModel instance as its data
 * context, forwards the page's Loaded and Unloaded events to that model's commands, and ties its
 * RGB toggle and colour panel to state on the shared MixEnterViewModel. When storyboard sb1 ends,
 * it hands control back to MixEnterViewModel through a page command.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.U98
{
    public partial class ME_AreaView : Page
    {
        public ME_AreaView()
        {
            InitializeComponent();
            // The view model is a single shared instance, so its state outlives this page and is
            // seen again if the page is rebuilt.
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
            // Two-way with the PropertyChanged trigger, so toggling tb writes IsCustomRGB on
            // MixEnterViewModel at once, and the custom and single pages bind the same property.
            tb.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.IsCustomRGB)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cpArea.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.CustomColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Fires when storyboard sb1 ends and sends SUB_CLOSE_OVER.
        /// </summary>
        private void sb1_Completed(object sender, EventArgs e)
        {
            MixEnterViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
