/*
 * Hosts a WPF page whose data context and Loaded/Unloaded lifecycle commands belong to the
 * MT_NormallyViewModel singleton. Its LED brightness slider, enabled check box and colour panel
 * bind instead to the shared MixTopViewModel singleton, so edits made here land in the same state
 * the MixTop page uses. When the page's storyboard completes, control passes back to
 * MixTopViewModel through a page command.
 */
using ColorControl;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// MT_NormallyView.xaml 的交互逻辑
    /// </summary>
    public partial class MT_NormallyView : Page
    {
        public MT_NormallyView()
        {
            // InitializeComponent must run before the SetBinding calls below, because it assigns
            // the named controls that those calls use.
            this.InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            // WPF can raise Loaded again each time the page re-enters the visual tree, so the
            // singleton may receive LoadedCmd more than once, each paired with an UnloadedCmd.
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
            // An explicit Source overrides the page's DataContext, so this binding targets
            // MixTopViewModel rather than MT_NormallyViewModel; PropertyChanged writes every
            // slider step back immediately.
            this.sldCurLedA.SetBinding(RangeBase.ValueProperty, new Binding("CurLedA") {
                Source = MixTopViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.cbIsActived.SetBinding(ToggleButton.IsCheckedProperty, new Binding("CurLedActiced") {
                Source = MixTopViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.cpMT.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding("CurLedColor") {
                Source = MixTopViewModel.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Runs when the sbNormally storyboard finishes, so SUB_CLOSE_OVER is sent only after
        /// the animation ends.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixTopViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
