/*
 * Manages the area edit panel for key bindings. LoadedCmd only enables the panel, and there is no
 * page thread. SAVE stores the area settings through MixEnterViewModel.ME_Save and then deselects
 * and reloads the current key. CLOSE disables the panel and does the same deselect and reload
 * without saving.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix96
{
    public class ME_AreaViewModel : ViewModelBase
    {
        #region --- Instance ---
        /// <summary>
        /// Created on first read of Instance. The setter can swap in another instance or null.
        /// </summary>
        private static ME_AreaViewModel _Instance = null;
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ME_AreaViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region --- Command Response ---
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming an ME_NormalPageCMD member, matched
            // case-insensitively. Other input throws.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                    // curKey may be null when no key is picked. In that case only the save
                    // happens.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false; // 设置选择状态
                        // Reloading the key at its stored column and row refreshes its binding
                        // string after the save.
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum); // 更新键位绑定字符串
                    }
                    break;
                    
                case ME_NormalPageCMD.CLOSE:
                    // The panel is disabled before the key is deselected, and nothing is saved on
                    // this path.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false; // 设置选择状态
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                    
                // OPEN and CANCEL are accepted but change nothing.
                case ME_NormalPageCMD.OPEN:
                case ME_NormalPageCMD.CANCEL:
                default:
                    break;
            }
        }
        #endregion
    }
}
