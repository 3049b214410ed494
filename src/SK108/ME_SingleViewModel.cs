/*
 * Controls the single-key sub-page of the mix-enter editor. Loading it enables the page. SAVE has
 * the shared MixEnterViewModel store single mode for the picked key and queue it to the device,
 * and CLOSE disables the page. After either, the picked key, if any, is deselected and redrawn
 * from the stored config.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;

namespace RenraDex.Keyboard.SK108
{
    public class ME_SingleViewModel : ViewModelBase
    {
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        /// <summary>
        /// Created on first read of Instance; the setter can replace it, and later reads return the
        /// replacement.
        /// </summary>
        static ME_SingleViewModel _instance;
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
        public ME_SingleViewModel()
        {

        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_SinglePageCMD member, in any letter
            // case; a non-string fails the cast and an unknown name makes Enum.Parse throw. OPEN
            // and CANCEL do nothing.
            ME_SinglePageCMD result = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (result)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                    // ReloadKey takes column then row, and redraws the key from the config ME_Save
                    // just wrote.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }

}
