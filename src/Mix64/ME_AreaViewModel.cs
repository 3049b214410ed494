/*
 * Handles the save, close and cancel commands of the area editing page. Saving is handed to
 * MixEnterViewModel with the AREA mode, and both SAVE and CLOSE then clear the selection on the
 * current key and reload it.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Mix64
{
    public class ME_AreaViewModel : ViewModelBase
    {
        static ME_AreaViewModel _Instance;
        public static ME_AreaViewModel Instance
        {
            get { if (_Instance == null) _Instance = new ME_AreaViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        public ME_AreaViewModel()
        {
        }




        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading only enables the page. It runs no OPEN command and starts no page thread,
            // unlike the mixCircle pages.
            IsEnabled = true;
        }



        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown name or a non-string parameter throws.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        // The save runs first. Then the current key is deselected and reloaded at
                        // its stored column and row. With no current key, only the save happens.
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);

                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:

                    // CLOSE skips saving. It disables the page and clears the key selection in the
                    // same way SAVE does.
                    IsEnabled = false;

                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;

                // CANCEL is accepted by the parse but leaves all state unchanged.
                case ME_NormalPageCMD.CANCEL:
                    break;
            }
        }
    }
}
