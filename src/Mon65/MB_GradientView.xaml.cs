/*
 * Code-behind for the gradient page. It binds to the shared MB_GradientViewModel and runs that
 * model's Loaded and Unloaded commands with no parameter. jump2Parent goes back through
 * MixButtomViewModel's PageCmd with NAV_PARENT.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// MB_GradientView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_GradientView : Page
    {
        public MB_GradientView()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void jump2Parent(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
