/*
 * Enables a panel when it loads and handles its save and close commands. SAVE stores through
 * MixEnterViewModel's singleton in AREA mode, and CLOSE disables the panel. Both then deselect and
 * reload the current key, if there is one.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{
    public class ME_AreaViewModel : ViewModelBase
    {
        static ME_AreaViewModel mME_AreaViewModel = null;

        /// <summary>
        /// Lazily created shared instance. Assigning null through the setter makes the next get
        /// build a fresh one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (mME_AreaViewModel == null)
                {
                    mME_AreaViewModel = new ME_AreaViewModel();
                }
                return mME_AreaViewModel;
            }

            set
            {
                mME_AreaViewModel = value;
            }
        }


        public ME_AreaViewModel()
        {

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" and "SAVE" both match. A non-string parameter or an
            // unknown name throws before any case runs.
            switch ((ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true))
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);

                        // SAVE leaves IsEnabled unchanged. The reload uses the column and row
                        // stored alongside curKey, so it redraws the same key that was deselected.
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;

                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        break;
                    }

                case ME_NormalPageCMD.CLOSE:
                    {
                        IsEnabled = false;

                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;

                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        break;
                    }

                default:
                    break;
            }
        }
    }
}
