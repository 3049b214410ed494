/*
 * Handles the commands of the single-colour lighting page and hands saving to the
 * MixEnterViewModel singleton. Both save and close then deselect the current key and redraw it
 * from the stored device data. The page is enabled on load and disabled only by CLOSE.
 */
using RenraDex.UserControl;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Pro96
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        // Singleton
        static ME_SingleViewModel _instance;
        /// <summary>
        /// Lazily created on first read; the setter can replace the shared instance.
        /// </summary>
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


        #region LoadedUnloaded
        /// <summary>
        /// Re-enables the page each time its view loads, undoing a previous CLOSE.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        #endregion

        #region PageCmd
        public override void PageCmd_Execute(object parameter)
        {
            // The command text is matched case-insensitively, so "save" and "SAVE" both work; text
            // naming no member makes Enum.Parse throw.
            ME_SinglePageCMD pageCommand = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (pageCommand)
            {
                case ME_SinglePageCMD.SAVE:
                    {
                        // Stores and sends the selected key, or the whole board, in SINGLE mode.
                        MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);

                        // The redraw uses the stored column and row, so a whole-board selection
                        // (255,255) refreshes the whole-board button.
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                // OPEN and CANCEL do nothing.
                case ME_SinglePageCMD.OPEN:
                    {

                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    {
                        // Disabling comes first; the key is deselected whether or not anything was
                        // saved.
                        IsEnabled = false;

                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                case ME_SinglePageCMD.CANCEL:
                    {

                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
