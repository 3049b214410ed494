/*
 * Code-behind for a WPF page that uses the MB_NormallyViewModel singleton as its data context and
 * runs its LoadedCmd and UnloadedCmd with the page's lifecycle events. It also keeps the
 * cpNormally color panel's brush in sync with the view model, and it passes a page key to
 * MixButtomViewModel when a storyboard completes.
 */
using ColorControl;
using RenraDex.UserControl;
using RenraDex.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// 用户控件 MB_NormallyView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_NormallyView : Page
    {
        public MB_NormallyView()
        {
            InitializeComponent();
            // The singleton is shared, so every instance of this page sees the same state.
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);

            // The binding's Source is set to the singleton directly. TwoWay with PropertyChanged
            // pushes each brush chosen in the panel back to the view model at once. The path comes
            // from SimpleUtil.QString(20778).
            cpNormally.SetBinding(
            ColorControlPanel.SelectBrushProperty,
            new Binding
            {
                Source = MB_NormallyViewModel.Instance,
                Path = new PropertyPath(SimpleUtil.QString(20778)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged

            });
        }

        /// <summary>
        /// Sends the key from SimpleUtil.QString(16896) to the shared page command after the
        /// storyboard finishes.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(SimpleUtil.QString(16896));
        }
    }
}
