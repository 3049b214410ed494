/*
 * Ties the area page to two view models. ME_AreaViewModel is the data context and gets the load
 * and unload commands, while the toggle tb and the colour panel cpArea bind to MixEnterViewModel
 * instead, so edits made here land on that singleton and not on the data context. When the
 * storyboard finishes, the page calls MixEnterViewModel directly with "OPEN".
 */
using ColorControl;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    public partial class ME_AreaView : Page
    {
        public ME_AreaView()
        {
            // Both bindings are two-way on the MixEnterViewModel singleton. Toggling tb sets
            // IsCustomRGB, and each colour pick goes into CustomColor at once.
            InitializeComponent();
            // XAML bindings on this page that give no Source resolve against this view model, not
            // against MixEnterViewModel.
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
            // tb
            tb.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath("IsCustomRGB"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // cpArea
            cpArea.SetBinding(ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath("CustomColor"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            // This calls the method directly rather than executing a command, unlike the MC_
            // pages, which go through MixCircleViewModel.PageCmd.
            MixEnterViewModel.Instance.PageCmd_Execute("OPEN");
        }
    }
}
