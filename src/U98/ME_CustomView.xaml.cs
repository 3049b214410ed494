/*
 * Code-behind for the custom colour page, with the same wiring as the area page but with
 * ME_CustomViewModel as its own model. Its RGB toggle tb and colour panel cpCustom read and write
 * IsCustomRGB and CustomColor on the shared MixEnterViewModel. Since every ME_ page binds those
 * two properties, a colour chosen here is the one the other pages show.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.U98
{
    public partial class ME_CustomView : Page
    {
        public ME_CustomView()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            // A null parameter is passed; only MixEnterView hands its commands a control.
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
            // IsCustomRGB is the single flag that all three ME_ pages toggle together.
            tb.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.IsCustomRGB)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // cpCustom's SelectBrush and the model's CustomColor follow each other both ways, so a
            // value the model sets from elsewhere also moves the panel.
            cpCustom.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.CustomColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Leaves this page only after storyboard sb1 has finished, so SUB_CLOSE_OVER does not
        /// cut the animation short.
        /// </summary>
        private void sb1_Completed(object sender, EventArgs e)
        {
            MixEnterViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
