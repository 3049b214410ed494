/*
 * Code-behind for the modifier-mode page. It binds to the shared ModModeViewModel and runs its
 * Loaded and Unloaded commands with no parameter. jumpOut has FullKeyProgViewModel page to
 * NAV_PARENT.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// ModModeView.xaml 的交互逻辑
    /// </summary>
    public partial class ModModeView : Page
    {
        public ModModeView()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void jumpOut(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
