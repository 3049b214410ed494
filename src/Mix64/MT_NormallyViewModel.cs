/*
 * Handles page commands parsed from strings, and only the close command does anything: it calls
 * CurLed_ClearBinding on the shared MixTopViewModel instance and disables the page.
 */
using System;

namespace RenraDex.Keyboard.Mix64
{
    public class MT_NormallyViewModel: Helpers.ViewModelBase
    {
        private static MT_NormallyViewModel _instance;
        /// <summary>
        /// Created on the first get; the setter can replace it, and setting null makes the next get
        /// build a new one.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MT_NormallyViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public MT_NormallyViewModel()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("OPEN");
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" matches CLOSE; a non-string parameter or an unknown
            // name throws here instead of reaching default.
            MT_NormallyPageCMD CMD = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (CMD)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    {
                        MixTopViewModel.Instance.CurLed_ClearBinding();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

    }
}
