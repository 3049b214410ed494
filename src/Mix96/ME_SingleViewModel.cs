/*
 * A view model for a single-key edit page that is enabled when the page loads and handles page
 * commands given as strings. Save stores through the shared MixEnterViewModel in single mode, and
 * both save and close deselect that view model's current key and reload it by its stored column
 * and row.
 */
using System;
using System.Windows;
using RenraDex;
using RenraDex.Keyboard.Mix96;

namespace RenraDex.Keyboard.Mix96
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        static ME_SingleViewModel Instance_;

        /// <summary>
        /// Created on first read; a null set makes the next read create a fresh one.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (Instance_ == null)
                {
                    Instance_ = new ME_SingleViewModel();
                }
                return Instance_;
            }
            set
            {
                Instance_ = value;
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
            // The parameter must be a string naming an ME_SinglePageCMD member, matched ignoring
            // case, so "save" selects SAVE; any other name throws.
            object cmd = System.Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch ((ME_SinglePageCMD)cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                    // Skipped when no key is current.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(
                            MixEnterViewModel.Instance.curKeyColNum,
                            MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Close disables the page without saving.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(
                            MixEnterViewModel.Instance.curKeyColNum,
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
