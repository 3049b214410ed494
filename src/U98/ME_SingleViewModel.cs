/*
 * Handles a single-key editing page's commands and hands saving and key refresh to the shared
 * MixEnterViewModel singleton.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.U98
{
    public class ME_SingleViewModel : ViewModelBase
    {
        #region 单例
        private static ME_SingleViewModel _instance;
        /// <summary>
        /// Created lazily on first read, and again whenever the setter has put null back; the
        /// setter can also swap in another instance.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ME_SingleViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public ME_SingleViewModel() : base()
        {
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page always enables it; only CLOSE disables it again.
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is matched case-insensitively, so "save" selects SAVE; an unknown
            // name throws.
            ME_SinglePageCMD myPageCMD = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (myPageCMD)
            {
                case ME_SinglePageCMD.SAVE:
                    // SAVE keeps the page enabled, unlike CLOSE, but likewise deselects the
                    // current key and reloads it by its stored column and row.
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null) {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null) {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL are accepted but change nothing.
                case ME_SinglePageCMD.OPEN: break;
                case ME_SinglePageCMD.CANCEL: break;
            }
        }
    }
}
