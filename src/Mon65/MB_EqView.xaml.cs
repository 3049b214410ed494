/*
 * Code-behind for the EQ page. It binds to the shared MB_EqViewModel, forwards Loaded and Unloaded
 * to its commands, and goes back through MixButtomViewModel's PageCmd with NAV_PARENT.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// MB_EqView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_EqView : Page
    {
        public MB_EqView()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void jump2Parent(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
