/*
 * Code-behind for a WPF page whose colour picker cpStream edits StreamColor on the shared
 * MB_StreamViewModel.Instance. The constructor sets the data context, ties the page's Loaded and
 * Unloaded events to the view model's commands, and binds the picker. When a storyboard completes,
 * the handler sends "SUB_CLOSE_OVER" to MixButtomViewModel.Instance.PageCmd.
 */
using ColorControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RenraDex;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// MB_StreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StreamView : Page
    {
        public MB_StreamView()
        {
            InitializeComponent();
            // Every instance of this page gets the same view model object, so settings held there
            // outlive any one page.
            DataContext = MB_StreamViewModel.Instance;
            // Loaded can fire more than once in WPF, for example when the page is re-attached to a
            // tree, and each time it runs LoadedCmd with no parameter.
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);

            // The picker writes to the shared MB_StreamViewModel.Instance on every change rather
            // than on focus loss, and changes made elsewhere to its StreamColor show up here.
            cpStream.SetBinding(
                ColorControlPanel.SelectBrushProperty,
                new Binding()
                {
                    Source = MB_StreamViewModel.Instance,
                    Path = new PropertyPath("StreamColor"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,

                }
            );

            cpStream.SetBinding(
               ColorControlPanel.SelectBrushProperty,
               new Binding()
               {
                   Source = MB_StreamViewModel.Instance,
                   Path = new PropertyPath("StreamColor"),
                   Mode = BindingMode.TwoWay,
                   UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,

               }
           );

           
        }

        private void Storyboard_Completed1(object sender, EventArgs e)
        {
            // The page hands the close request to the mixing view model's command and does not act
            // on it itself.
            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
