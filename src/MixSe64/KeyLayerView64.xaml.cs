using RenraDex.Keyboard.MixSe64;
using RenraDex.Keyboard.MixSe64.Func;
using RenraDex.UserControl;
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
        }

        // 多层映射 
        #region
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The empty storyboard starts on Page.Loaded, so this makes the full key view model
            // reload each time the page loads.
            FullKeyProgViewModel.Instance.PageCmd_Execute(CmdNavi.LOADED);
        }
        #endregion
    }
}
