/*
 * Serves the single-key editing page of the mix-enter lighting view. Loading the page enables it,
 * and its page commands act on the key currently selected in the MixEnterViewModel singleton.
 * Saving stores that selection in SINGLE mode through MixEnterViewModel.ME_Save. Both saving and
 * closing then deselect the key and redraw it from the stored configuration.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK87
{
    public class ME_SingleViewModel : ViewModelBase
    {
        #region 单例模式
        private static ME_SingleViewModel instance = null;
        /// <summary>
        /// Singleton入口
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                // The instance is created on first read. Assigning null through the setter makes
                // the next read build a fresh one.
                if (instance == null)
                    instance = new ME_SingleViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion


        #region Constructor
        public ME_SingleViewModel()
        {

        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "Save" or "save" both select SAVE. Text that matches no
            // member makes Enum.Parse throw.
            ME_SinglePageCMD type = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (type)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // The redraw shows the stored values, and ME_Save updates those only while
                        // conn_index is not -1.
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Disabling comes before deselection, so the page is off even when no key is
                    // current.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }
}
