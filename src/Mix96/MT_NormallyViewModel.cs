/*
 * Drives one keyboard settings page through a lazily created shared instance. Loading enables the
 * page and sends the OPEN command through the same string-based command handler the page uses, and
 * CLOSE clears the current LED binding on the top view model before disabling the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Reading creates the instance on first use if none was assigned, and the setter can
        /// replace it.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            set
            {
                _Instance = value;
            }
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MT_NormallyViewModel();
                }
                return _Instance;
            }
        }
        private static MT_NormallyViewModel _Instance;
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());

        }

        /// <summary>
        /// 页面命令
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" selects CLOSE. A name that is not in the enum
            // throws ArgumentException, and a non-string parameter fails the cast.
            var cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // CLOSE is the only branch here that changes state.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }

    }
}
