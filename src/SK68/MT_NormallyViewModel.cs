/*
 * Runs the sub page that opens from MixTopViewModel for the chosen key. Loading enables the page
 * and passes OPEN through PageCmd_Execute. Only CLOSE does anything: it ends the key's editing
 * bindings in MixTopViewModel.Instance and disables the page.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK68
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel _instance;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                _instance = _instance ?? new MT_NormallyViewModel();
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("OPEN");
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A string that names no MT_NormallyPageCMD member makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)System.Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // CurLed_ClearBinding writes the edited values back onto the key, so the last
                    // edit stays on the key after closing.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        
    }
}
