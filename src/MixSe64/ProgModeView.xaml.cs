/*
 * Code-behind that binds the page to the ProgModeViewModel singleton, passes the gdKeys grid to
 * its LoadedCmd on load, runs UnloadedCmd on unload, and sends "OPEN" to FullKeyProgViewModel once
 * the load animation ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// ProgModeView.xaml 的互動邏輯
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

        private void PageAnimation_Completed(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
    }
}
