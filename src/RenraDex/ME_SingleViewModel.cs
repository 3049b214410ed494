/*
 * Drives the single-key mix-enter page and writes its result through the shared MixEnterViewModel
 * singleton. Loading enables the page. SAVE and CLOSE both end by deselecting the key chosen on
 * the main grid and reloading that button from the device model, so the grid shows stored values
 * rather than edits in progress. SAVE stores the current selection in SINGLE mode and leaves this
 * page enabled. CLOSE disables the page without storing anything.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;

namespace RenraDex
{
    namespace Keyboard
    {
        namespace Pro64
        {
            public class ME_SingleViewModel : ViewModelBase
            {
                private static ME_SingleViewModel mInstance;
                public static ME_SingleViewModel Instance
                {
                    get
                    {
                        if (mInstance == null)
                        {
                            mInstance = new ME_SingleViewModel();
                        }
                        return mInstance;
                    }
                    set
                    {
                        mInstance = value;
                    }
                }

                public ME_SingleViewModel()
                {
                }

                public override void LoadedCmd_Execute(object parameter)
                {
                    IsEnabled = true;
                }

                public override void PageCmd_Execute(object parameter)
                {
                    // Parsing ignores case, so "save" and "SAVE" both match. A string that names
                    // no member throws, and a non-string parameter fails the cast.
                    ME_SinglePageCMD pc = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
                    switch (pc)
                    {
                        case ME_SinglePageCMD.SAVE:
                            MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                            if (MixEnterViewModel.Instance.curKey != null)
                            {
                                MixEnterViewModel.Instance.curKey.IsSelected = false;
                                // Uses the coordinates stored when the key was selected. The pair
                                // 255, 255 refreshes the whole-keyboard button instead of a grid
                                // key.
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
                    }
                }
            }
        }
    }
}
