/*
 * Backs a single-key editing page through one shared instance: loading enables the page, and
 * string page commands either save through MixEnterViewModel in single mode or close the page,
 * then clear the current key's selection and reload it by its stored column and row.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Helpers;

namespace RenraDex.Keyboard.LT64
{
    public class ME_SingleViewModel : ViewModelBase
    {
        static ME_SingleViewModel _Instance;
        public static ME_SingleViewModel Instance
        {
            get
            {
                // Built on first read; assigning null through the setter makes the next read build
                // a fresh instance.
                if (_Instance == null)
                {
                    _Instance = new ME_SingleViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        public override void LoadedCmd_Execute(object parameter)
        {

            this.IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {

            // The parameter must be a string naming an ME_SinglePageCMD member, matched ignoring
            // case, so "save" selects SAVE; other text makes Enum.Parse throw.
            switch ((ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true))
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                    // Runs only when a key is current, so its display is refreshed after the save.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {

                        MixEnterViewModel.Instance.curKey.IsSelected = false;

                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }



                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Only CLOSE disables the page; SAVE leaves it open.
                    this.IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;

                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL take no action here.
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
