/*
 * Handles the commands of a sub-page that edits one selected key, working through the shared
 * MixEnterViewModel singleton. On load it enables the page. SAVE stores the key in SINGLE mode,
 * then deselects it and redraws it from the config. CLOSE disables the page and does the same
 * deselect and redraw without saving. CANCEL and OPEN do nothing.
 */
using RenraDex.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Security.Principal;

namespace RenraDex.Keyboard.Pro17
{
    public class ME_SingleViewModel : ViewModelBase
    {
        #region 变量
        private static ME_SingleViewModel instance;
        #endregion

        #region 构造函数
        /// <summary>
        /// Created on first read when unset; the setter can swap in another instance, which later
        /// reads then return.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                // If the instance is null then create one and init the Queue
                if (instance == null)
                    instance = new ME_SingleViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }

        }

        public ME_SingleViewModel()
        {
        }
        #endregion

        #region 其他函数
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" and "SAVE" both match. A string that names no
            // ME_SinglePageCMD member throws ArgumentException, and a non-string parameter throws
            // InvalidCastException.
            ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);

            switch (cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    // The save does nothing while no device is connected (conn_index -1), but the
                    // deselect and redraw below still run.
                    MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CANCEL:
                case ME_SinglePageCMD.OPEN:
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
