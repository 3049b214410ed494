/*
 * Wires the custom colour page to its ME_CustomViewModel singleton, and load and unload events run
 * that model's commands. The toggle and colour panel bind two-way to MixEnterViewModel, the model
 * shared with the other mix pages. A completed storyboard makes MixEnterViewModel run its OPEN
 * page command.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// ME_CustomView.xaml 的交互逻辑
    /// </summary>
    public partial class ME_CustomView : Page
    {
        public ME_CustomView()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            // Both handlers call the singleton's commands with a null parameter, and the page
            // keeps no state of its own.
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
            // The toggle reads IsCustomRGB and writes it back on every click. The area, custom and
            // single pages all bind the same property, so they show the same value.
            tb.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.IsCustomRGB)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // Shares CustomColor with the area and single pages through the same view model
            // instance, so the picked colour stays the same across them.
            cpCustom.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.CustomColor)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Sends the literal OPEN to the shared MixEnterViewModel, not to this page's own view
            // model.
            MixEnterViewModel.Instance.PageCmd_Execute("OPEN");
        }
    }
}
