/*
 * Code-behind for the steady-colour page. It binds to the shared MB_NormallyViewModel and forwards
 * Loaded and Unloaded to its commands. It ties the cpNormally colour panel to NormallyColor, and
 * it goes back through MixButtomViewModel.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// MB_NormallyView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_NormallyView : Page
    {
        public MB_NormallyView()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
            // This must follow InitializeComponent, which creates cpNormally. TwoWay with
            // PropertyChanged pushes each pick in the panel into NormallyColor at once, and
            // changes to the model show in the panel.
            this.cpNormally.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                    new System.Windows.Data.Binding()
                    {
                        Source = MB_NormallyViewModel.Instance,
                        Path = new System.Windows.PropertyPath("NormallyColor"),
                        Mode = System.Windows.Data.BindingMode.TwoWay,
                        UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    });
        }

        /// <summary>
        /// NAV_PARENT goes to MixButtomViewModel's PageCmd, the same route the other MB_ pages use.
        /// </summary>
        private void jump2parent(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
