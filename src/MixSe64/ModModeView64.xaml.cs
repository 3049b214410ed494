/*
 * Code-behind for the modifier-mode page. It binds to the ModModeViewModel singleton and relays
 * Loaded and Unloaded to its commands. When the storyboard completes, control returns to the
 * full-key programming view model.
 */
using RenraDex.Keyboard.MixSe64;
using RenraDex.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// ModModeView64.xaml 的交互逻辑
    /// </summary>
    public partial class ModModeView : Page
    {
        public ModModeView()
        {
            this.InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }

        // 编配组合键-修饰键
        #region
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // "OPEN" is sent to the FullKeyProgViewModel singleton, not to ModModeViewModel.
            FullKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
        #endregion
    }
}
