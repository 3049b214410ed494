/*
 * Drives a single-mode mix-enter page through a lazily created shared instance: loading enables
 * the page, and string page commands are routed to the shared MixEnterViewModel, whose current key
 * is deselected and reloaded after saving or closing.
 */
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        public ME_SingleViewModel()
        {
        }

        private static ME_SingleViewModel _Instance;
        public static ME_SingleViewModel Instance
        {
            get {
                // The instance is created on the first read, and assigning null makes the next
                // read create a new one.
                if (_Instance == null)
                {
                    _Instance = new ME_SingleViewModel();
                }
                return _Instance;
            }
            set {
                _Instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_SinglePageCMD member, matched
            // case-insensitively, so "save" selects SAVE.
            switch ((ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true))
            {
                case ME_SinglePageCMD.SAVE:
                    // Saving leaves IsEnabled unchanged, so the page stays open, unlike CLOSE.
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);

                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // The key is reloaded by its stored column and row numbers after being
                        // deselected.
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
                // OPEN and CANCEL are accepted but do nothing here.
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
            }
        }
    }
}
