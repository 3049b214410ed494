/*
 * Drives a single-mode editing page that sits on top of the mixed-color key editor and works
 * through the MixEnterViewModel singleton. Saving stores the current key's settings in SINGLE mode
 * and queues them for the device. Both save and close then deselect the current key and reload it
 * from the stored data, so the editor shows what is actually kept.
 */
using RenraDex.UserControl;
using Helpers;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class ME_SingleViewModel : ViewModelBase
    {
        static ME_SingleViewModel instance;
        /// <summary>
        /// Created lazily on first read and reused afterwards; assigning replaces the shared
        /// instance for every later reader.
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
            set { instance = value; }
        }
        #region DelegateCommand (SendCommand) - - - - - - - - - - - - - -

        #endregion
        #region DependOn_Property (SendChangedCommand) - - - - - - - - - - - - - -

        #endregion
        #region NormalProperty (SendChangedCommand) - - - - - - - - - - - - - -

        #endregion
        #region ConstructFunction - - - - - - - - - - - - - -
        public ME_SingleViewModel() : base()
        {
        }
        #endregion
        #region CommandFunction - - - - - - - - - - - - - -
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        // - - - - - - - - - -
        public override void PageCmd_Execute(object parameter)
        {
            // The command string is matched to a page command ignoring case, so "save" and "SAVE"
            // both work; a string that names no member makes Enum.Parse throw.
            ME_SinglePageCMD pageCmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (pageCmd)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // Closing saves nothing, yet still reloads the current key, so any unsaved edits
                // shown on the button are replaced by the stored values.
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
        // - - - - - - - - - -

        #endregion
    }
}
