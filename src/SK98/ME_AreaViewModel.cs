/*
 * Runs the area-mode panel of the mix-enter editor: loading enables it, and string page commands
 * act through the shared MixEnterViewModel instance. SAVE stores in AREA mode and CLOSE disables
 * the panel; both then clear the current key's selection and reload that key. OPEN and CANCEL do
 * nothing.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    public class ME_AreaViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static ME_AreaViewModel _Instance;
        /// <summary>
        /// The first read creates an instance when none is held; assigning null makes the next read
        /// create a new one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ME_AreaViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public ME_AreaViewModel()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, matched ignoring case, so
            // "save" selects SAVE; unknown names make Enum.Parse throw.
            switch ((ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true))
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(RenraDex.UserControl.MixEnterButton.ME_MODE.AREA);
                    // Skipped when no key is current; otherwise the key is reloaded by its stored
                    // column and row.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.OPEN:
                    break;
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }
}
