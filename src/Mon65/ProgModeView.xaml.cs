/*
 * Code-behind for the programming-mode page. It binds to the shared ProgModeViewModel and hands
 * the gdKeys grid to LoadedCmd on load. jump2parent goes back through FullKeyProgViewModel with
 * NAV_PARENT.
 */
using System;

using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// ProgModeView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgModeView : Page
    {
        public ProgModeView()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void jump2parent(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
