/*
 * Handles the commands of the single-key lighting page and passes the real work to the shared
 * MixEnterViewModel. Saving stores the selected key's current colour under the SINGLE mode and
 * queues it for the device. Both save and close then deselect the key and redraw it from the
 * stored settings. A single instance is created on first use and shared through Instance.
 */
using RenraDex.UserControl;
using Helpers;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class ME_SingleViewModel : ViewModelBase
    {
        private static ME_SingleViewModel _instance;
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

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a ME_SinglePageCMD member, matched without
            // regard to case; any other text makes Enum.Parse throw.
            switch ((ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true))
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // The key is redrawn from stored data, so the button shows what ME_Save
                        // kept. Without a connection ME_Save changes nothing, so the key returns
                        // to its earlier look.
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
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }
}
