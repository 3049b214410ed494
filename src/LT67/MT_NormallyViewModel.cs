/*
 * Drives one keyboard page through text commands on a shared, lazily created instance. Loading
 * enables the page and routes through the OPEN command, while CLOSE releases the current LED
 * binding on the shared MixTopViewModel and disables the page.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MT_NormallyViewModel _Instance;
        /// <summary>
        /// Built on the first read while null; assigning null makes the next read build a fresh
        /// instance.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if(_Instance == null)
                {
                    _Instance = new MT_NormallyViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public MT_NormallyViewModel()
        {

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" selects CLOSE; a string naming no member throws
            // ArgumentException, and a non-string parameter fails the cast.
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch(cmd)
            {
                case MT_NormallyPageCMD.OPEN:                   
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // Clears the LED binding held by the shared MixTopViewModel before this page
                    // is disabled.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
    }
}
