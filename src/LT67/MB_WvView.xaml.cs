/*
 * Code-behind for a WPF page that binds the picker cpWv two-way to WvColor on the singleton
 * MB_WvViewModel.Instance. It runs that view model's load and unload commands with the page's
 * lifetime, and on storyboard completion it sends "SUB_CLOSE_OVER" to
 * MixButtomViewModel.Instance.PageCmd.
 */
using ColorControl;
using RenraDex;
using RenraDex.Keyboard.LT67;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.LT67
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

            // The property is named by a string, so renaming WvColor breaks the binding only at
            // run time, where WPF logs a binding error instead of failing the build.
            cpWv.SetBinding(
               ColorControlPanel.SelectBrushProperty,
               new Binding()
               {
                   Source = MB_WvViewModel.Instance,
                   Path = new PropertyPath("WvColor"),
                   Mode = BindingMode.TwoWay,
                   UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,

               }
           );
        }

        private void Storyboard_Completed1(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }

    }
}
