/*
 * Runs the single-key mix-color sub page. Loading the page enables it, and its page commands hand
 * the real work to the shared MixEnterViewModel singleton. SAVE stores the picked key, or the
 * whole board, in single mode through ME_Save and then redraws that key from the stored data.
 * CLOSE disables the page and clears the selection in the same way. OPEN and CANCEL change nothing
 * here. The commands rely on MixEnterViewModel having already set curKey and its column and row.
 */
using System;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Pro84
{
    public class ME_SingleViewModel : ViewModelBase
    {
        #region 自定义类的单例模式实现
        private static ME_SingleViewModel instance = null;
        /// <summary>
        /// The instance is created on first read. The setter replaces it, and after setting null
        /// the next read builds a fresh one.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_SingleViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        public ME_SingleViewModel()
        {

        }
        //---------------------------------------------------------------------------------------------
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command string is matched case-insensitively, so "save" and "SAVE" both give
            // SAVE. A string that names no member makes Enum.Parse throw.
            ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // Deselects the key, then redraws it from what ME_Save just stored. For
                        // the whole-board button the column and row are 255,255, which ReloadKey
                        // sends to that button.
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
                case ME_SinglePageCMD.OPEN:
                case ME_SinglePageCMD.CANCEL:
                    break;
                default: break;
            }
        }
    }
}
