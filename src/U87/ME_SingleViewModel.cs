/*
 * A view model for a single-mode page that opens when loaded and handles string page commands.
 * SAVE asks the shared MixEnterViewModel to save in SINGLE mode, and CLOSE disables the page. Both
 * then deselect that model's current key, if any, and reload it by its column and row.
 */
using System;
using System.Windows.Controls;
using RenraDex.Helpers;
using System.Windows;

namespace RenraDex.Keyboard.U87
{
    public class ME_SingleViewModel : ViewModelBase
    {
        private static ME_SingleViewModel mInstance;
        /// <summary>
        /// Created lazily on first read. Setting null makes the next read build a fresh instance.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ME_SingleViewModel();
                }
                return ME_SingleViewModel.mInstance;
            }
            set
            {
                ME_SingleViewModel.mInstance = value;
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
            // The parameter must be a string naming an ME_SinglePageCMD member, with case ignored,
            // so "save" selects SAVE. An unknown name makes Enum.Parse throw.
            switch ((ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true))
            {
                case ME_SinglePageCMD.SAVE:    
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);    
                    // The save runs even when no key is selected, and only a selected key is
                    // cleared and reloaded.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Unlike SAVE, closing turns the page off before clearing the selection.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL are accepted but do nothing.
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
