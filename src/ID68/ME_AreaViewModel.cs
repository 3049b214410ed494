/*
 * Runs the area-editing panel. Loading it turns it on, and it acts on string commands. CLOSE turns
 * the panel off; SAVE first stores the edit through the shared MixEnterViewModel in AREA mode.
 * Both CLOSE and SAVE then deselect MixEnterViewModel's current key, if it has one, and reload
 * that key from its stored column and row.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.ID68
{
    public class ME_AreaViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get. The setter can replace the instance, and setting null makes
        /// the next get build a new one.
        /// </summary>
        private static ME_AreaViewModel _instance;
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_AreaViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public ME_AreaViewModel()
        {
        }
        #region Page
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "close" matches CLOSE. A string that names no member
            // throws, and a parameter that is not a string fails the cast.
            ME_NormalPageCMD pc = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), ((string)parameter), true);
            switch (pc)
            {
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.SAVE:
                    // The save runs before the key is deselected. Unlike CLOSE, SAVE leaves
                    // IsEnabled as it is.
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL fall through to the default case and do nothing.
                case ME_NormalPageCMD.OPEN:
                case ME_NormalPageCMD.CANCEL:
                default:
                    break;
            }
        }
        #endregion
    }
}
