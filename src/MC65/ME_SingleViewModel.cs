/*
 * Drives a single-key editing page. Loading the page enables it. Page commands arrive as strings
 * and are parsed, ignoring case, into ME_SinglePageCMD. CLOSE and SAVE act on the shared
 * MixEnterViewModel instance: each deselects its current key and reloads that key at the stored
 * column and row, and SAVE first saves in single mode.
 */
using System;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.MC65
{
    public class ME_SingleViewModel : ViewModelBase
    {
        private static ME_SingleViewModel _instance;
        /// <summary>
        /// The instance is created on first read, and the setter can replace it.
        /// </summary>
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
        #region page-level CMD code

        // Constructor
        public ME_SingleViewModel() : base()
        {         
        }

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.IsEnabled = true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Enum.Parse throws when the string names no member, so the default branch is reached
            // only by other parsed values.
            switch (Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true) as ME_SinglePageCMD?)
            {
                case ME_SinglePageCMD.OPEN:                    
                    break;
                case ME_SinglePageCMD.CLOSE:
                    this.IsEnabled = false;
                    // With no current key there is nothing to deselect or reload.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CANCEL:                    
                    break;
                case ME_SinglePageCMD.SAVE:
                    // The save runs before the key is reloaded.
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
