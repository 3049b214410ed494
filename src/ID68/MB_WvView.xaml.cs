/*
 * Code-behind for a page bound to MB_WvViewModel.Instance. The page's Loaded and Unloaded events
 * run that view model's commands, and the cpWv panel edits WvColor. A finished storyboard sends
 * SUB_CLOSE_OVER to MixButtomViewModel's page command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.ID68
{
    /// <summary>
    /// MB_WvView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WvView : Page
    {
        public MB_WvView()
        {
            InitializeComponent();
            DataContext = MB_WvViewModel.Instance;
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
            cpWv.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MB_WvViewModel.Instance,
                Path = new PropertyPath(nameof(MB_WvViewModel.Instance.WvColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // This goes to MixButtomViewModel.Instance rather than MB_WvViewModel, so the response
            // to the storyboard's end is handled outside this page.
            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
