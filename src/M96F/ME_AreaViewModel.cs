/*
 * Runs the page commands of the area panel in the mix-enter editor. Loading the panel enables it.
 * SAVE has the shared MixEnterViewModel save in AREA mode, and CLOSE disables the panel. Both then
 * deselect the current key and reload it by its stored column and row. OPEN and CANCEL change
 * nothing here.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.M96F
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Created on the first read of Instance; assigning Instance replaces it, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        static ME_AreaViewModel _Instance;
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
            set { _Instance = value; }
        }
        #endregion

        #region override
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        #endregion

        #region override
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" and "Save" both give SAVE; a parameter that is not a
            // string fails the cast, and an unmatched name makes Enum.Parse throw
            // ArgumentException.
            ME_NormalPageCMD theCmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (theCmd)
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                        // With no key chosen, the save still runs but there is nothing to deselect
                        // or reload.
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        break;
                    }

                case ME_NormalPageCMD.CLOSE:
                    {
                        // CLOSE only disables the panel and resets the key; it never calls
                        // ME_Save.
                        IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        break;
                    }
                // Both commands share one empty case and are accepted without effect.
                case ME_NormalPageCMD.OPEN:
                case ME_NormalPageCMD.CANCEL:
                    {
                        break;
                    }
            }
        }
        #endregion
    }
}
