/*
 * Backs the AREA panel of the mix-enter keyboard page through one lazily created shared instance.
 * Loading enables the panel. String commands are dispatched here: SAVE stores through
 * MixEnterViewModel in AREA mode, and CLOSE disables the panel without saving. Both then deselect
 * the current key and reload it by its stored column and row.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;

namespace RenraDex.Keyboard.SK61
{
    public class ME_AreaViewModel : ViewModelBase
    {
        #region 实例化
        private static ME_AreaViewModel _Instance;
        /// <summary>
        /// Created on first read when null; assigning null makes the next read build a fresh
        /// instance.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ME_AreaViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        #endregion

        public ME_AreaViewModel() : base()
        {
            
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive, so "save" works; a non-string parameter or unknown
            // name throws.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    // Skipped when no key is current; otherwise the key is redrawn unselected.
                    if(MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // These commands fall through and change nothing.
                case ME_NormalPageCMD.OPEN:
                case ME_NormalPageCMD.CANCEL:
                default:
                    break;
            }
        }
    }
}
