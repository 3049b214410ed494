/*
 * Wires the reptile effect page to its singleton view model and lifecycle commands. It links the
 * page's colour picker to the model's ApmReptileColor, so a pick and a model change both flow
 * across. Completing the entry animation runs the MixCircleViewModel page command with
 * Constants.ZERO.
 */
using ColorControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// MC_ApmReptileView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmReptileView : Page
    {
        public MC_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
            // Source is set explicitly, so the picker follows the singleton and does not depend on
            // the page's DataContext.
            cpApmReptile.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_ApmReptileViewModel.Instance, Path = new PropertyPath(nameof(MC_ApmReptileViewModel.ApmReptileColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void SB_ReptileEntered_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }
}
