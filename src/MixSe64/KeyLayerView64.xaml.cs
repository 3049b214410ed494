/*
 * Code-behind for the key layer mapping page. It binds to the KeyLayerViewModel singleton and
 * relays Loaded and Unloaded to its commands. When the storyboard completes, control goes back to
 * the full-key programming view model.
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
    /// KeyLayerView64.xaml 的交互逻辑
    /// </summary>
    public partial class KeyLayerView : Page
    {
        public KeyLayerView()
        {
            this.InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }

        // 多层映射 
        #region
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // "OPEN" goes to the FullKeyProgViewModel singleton, the parent page's view model, not
            // to KeyLayerViewModel.
            FullKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
        #endregion
    }
}
