/*
 * Handles the commands of the area-mode page by delegating to the shared MixEnterViewModel. SAVE
 * stores through ME_Save with ME_MODE.AREA, and CLOSE disables the page. Both then deselect and
 * reload the current key when one exists.
 */
using System;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mon65
{
    public class ME_AreaViewModel : ViewModelBase
    {
        private static ME_AreaViewModel instance = null;
        public static ME_AreaViewModel Instance
        {
            get { if (instance == null) { instance = new ME_AreaViewModel(); } return ME_AreaViewModel.instance; }
            set { ME_AreaViewModel.instance = value; }
        }

        /// <summary>
        /// Loading only enables the page; unlike the MC pages, it does not go through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The page reuses the ME_NormalPageCMD enum. The parse ignores case, and an unknown
            // string throws.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)System.Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        // ME_Save runs first; then the current key, if any, is deselected and
                        // reloaded from its column and row. IsEnabled is left as it is after SAVE.
                        MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    {
                        // When there is no current key, CLOSE only disables the page.
                        this.IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                // OPEN falls through to CANCEL, and both do nothing here.
                case ME_NormalPageCMD.OPEN:

                case ME_NormalPageCMD.CANCEL:
                    break;
            }
        }

    }
}
