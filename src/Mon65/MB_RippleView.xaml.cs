/*
 * Code-behind for the ripple page. It binds to the shared MB_RippleViewModel and runs that model's
 * Loaded and Unloaded commands with no parameter. jump2parent goes back through
 * MixButtomViewModel's PageCmd with NAV_PARENT.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// MB_RippleView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_RippleView : Page
    {
        public MB_RippleView()
        {
            InitializeComponent();
            DataContext = MB_RippleViewModel.Instance;
            Loaded += (s, e) => MB_RippleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RippleViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void jump2parent(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
