/*
 * Handles the page for saving one key in Mix Enter single mode, on top of the shared
 * MixEnterViewModel. Loading enables the page, and its two page commands either store the selected
 * key or close the page; both then deselect the key and redraw it from the stored settings.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro21
{
    public class ME_SingleViewModel : ViewModelBase
    {
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_SingleViewModel();
                }

                return ME_SingleViewModel.instance;
            }

            set
            {
                instance = value;
            }
        }
        private static ME_SingleViewModel instance = null;
        public ME_SingleViewModel() : base()
        {
            
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The match ignores case, so "save" or "Close" both parse; a string that names no
            // ME_SinglePageCMD value throws from Enum.Parse.
            ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    // Writes the selected key's current colour and custom-RGB flag into the model
                    // in SINGLE mode and queues the packet, but only when a device is connected.
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Closing saves nothing, and ReloadKey then overwrites the button's flags,
                    // colour and mode with the values already stored in the model.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
            }
        }
    }
}
