/*
 * Code-behind for the breathing-light page. It binds to the shared MB_BreathViewModel and runs
 * that model's Loaded and Unloaded commands. It ties the cpBreath colour panel to BreathColor, and
 * it goes back through MixButtomViewModel.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// MB_BreathView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_BreathView : Page
    {
        public MB_BreathView()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            // Both commands get null. Unlike FullKeyProgView and ProgModeView, this page hands no
            // element to the model.
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
            // Set after InitializeComponent, when cpBreath exists. Binds to
            // MB_BreathViewModel.Instance directly; TwoWay with PropertyChanged keeps the panel
            // and BreathColor in step.
            this.cpBreath.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                    new System.Windows.Data.Binding()
                    {
                        Source = MB_BreathViewModel.Instance,
                        Path = new System.Windows.PropertyPath("BreathColor"),
                        Mode = System.Windows.Data.BindingMode.TwoWay,
                        UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    });
        }

        private void jump2Parent(object sender, EventArgs e)
        {
            // The way back goes through MixButtomViewModel's PageCmd with NAV_PARENT, as in the
            // other MB_ pages, not through FullKeyProgViewModel.
            MixButtomViewModel.Instance.PageCmd.Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
