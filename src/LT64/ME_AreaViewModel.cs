/*
 * Backs the area-editing panel of the mix-enter screen: a shared instance is enabled when loaded,
 * and string page commands either save the area settings through MixEnterViewModel or disable the
 * panel. Both SAVE and CLOSE end the same way: they clear the selection on MixEnterViewModel's
 * current key and reload that key by its column and row.
 */
using System;
using System.Windows.Controls;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.LT64
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Created lazily on first read of Instance, with no locking, so the first caller to read
        /// it creates the object.
        /// </summary>
        private static ME_AreaViewModel instance = null;
        /// <summary>
        /// The setter lets callers swap or clear the shared instance, and a null assignment makes
        /// the next read build a new one. The constructor is public, so other instances can also
        /// exist apart from this one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_AreaViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion Singleton

        public ME_AreaViewModel()
        {
        }

        #region Method
        /// <summary>
        /// Runs on load and only turns the panel on. It does not touch the key selection.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            ME_NormalPageCMD subCmd;
            // The parameter must be a string naming a ME_NormalPageCMD value, matched without
            // regard to case, so "save" works. Any other name makes Enum.Parse throw, and a
            // non-string parameter fails the cast.
            subCmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (subCmd)
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        // Saving comes first so the area mode is stored before the key is
                        // deselected and reloaded. The panel stays enabled after a save.
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                        // release the MCU selected key(s)
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;

                case ME_NormalPageCMD.CLOSE:
                    {
                        // The panel is disabled before the key is released, so CLOSE leaves the
                        // panel off even when no key is selected.
                        IsEnabled = false;

                        // release the MCU selected key(s)
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;

                case ME_NormalPageCMD.OPEN:
                // Accepted so that parsing these names succeeds, but they change no state here.
                case ME_NormalPageCMD.CANCEL:
                    {

                    }
                    break;
            }
        }
        #endregion Method
    }
}
