/*
 * Code-behind for the single colour page: ME_SingleViewModel is its data context and receives the
 * Loaded and Unloaded events as commands. The toggle tb and the colour panel cpSingle are bound
 * two-way to IsCustomRGB and CustomColor on MixEnterViewModel, the same pair the area and custom
 * pages use. The close animation sb1 ends by running the SUB_CLOSE_OVER command.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.U98
{
    public partial class ME_SingleView : Page
    {
        public ME_SingleView()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            // Loaded may fire again whenever WPF puts the page back into the visual tree, so
            // LoadedCmd can run more than once.
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
            tb.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.IsCustomRGB)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Writes cpSingle's brush straight into CustomColor on the shared model as it changes.
            cpSingle.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.CustomColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Runs SUB_CLOSE_OVER once sb1 completes.
        /// </summary>
        private void sb1_Completed(object sender, EventArgs e)
        {
            MixEnterViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
