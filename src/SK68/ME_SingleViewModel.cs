/*
 * Handles the single-key editor's page commands by forwarding them to the shared
 * MixEnterViewModel.Instance, which holds all key state. SAVE stores the current selection in
 * SINGLE mode and repaints that key. CLOSE disables the page and repaints the key. The other
 * commands do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK68
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {

        private static ME_SingleViewModel _instance;
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_SingleViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public ME_SingleViewModel()
        {

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading only enables the page; no key data is read here, because SAVE and CLOSE take
            // the current key from MixEnterViewModel when they run.
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_SinglePageCMD member, matched ignoring
            // case; any other text makes Enum.Parse throw.
            switch ((ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true))
            {
                case ME_SinglePageCMD.SAVE:
                    // Saving queues the device command first; the key is then deselected and
                    // repainted from the stored data, so the button shows what was saved.
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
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
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum,
                            MixEnterViewModel.Instance.curKeyRowNum);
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
