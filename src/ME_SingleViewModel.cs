/*
 * Drives a single-entry page by toggling its own IsEnabled flag and passing save and close work to
 * the shared MixEnterViewModel singleton. Loading enables the page, and a string page command is
 * parsed into ME_SinglePageCMD. Save persists in SINGLE mode; save and close both deselect the
 * current key and reload it by its stored column and row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard
{
    namespace Mix64
    {
        public class ME_SingleViewModel : ViewModelBase
        {
            private static ME_SingleViewModel instance;
            /// <summary>
            /// The getter builds an instance on first use, and assigning null makes the next get
            /// build a fresh one.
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

            public ME_SingleViewModel() : base()
            {
            }

            public override void LoadedCmd_Execute(object parameter)
            {
                IsEnabled = true;
            }

            public override void PageCmd_Execute(object parameter)
            {
                // Case is ignored, so "save" maps to SAVE; a parameter that is not a string or
                // names no member throws.
                ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
                switch (cmd)
                {
                    case ME_SinglePageCMD.SAVE:
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                        // With no current key there is nothing to deselect or reload.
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
                    // OPEN and CANCEL change nothing here.
                    case ME_SinglePageCMD.OPEN:
                    case ME_SinglePageCMD.CANCEL:
                        break;
                    default:
                        break;
                }

            }
        }

    }
}
