/*
 * Page view model with one real action: CLOSE clears the current LED binding through
 * MixTopViewModel.Instance and disables the page, while OPEN, SAVE and CANCEL do nothing.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M75F
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        static MT_NormallyViewModel _Instance = null;
        /// <summary>
        /// Built on first read, and assigning null makes the next read build a new one.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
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
            // Enables the page before running OPEN, and calls PageCmd_Execute directly instead of
            // going through PageCmd.
            PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());

        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, and an unknown name throws.
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    this.IsEnabled = false;
                    break;
            }
        }
    }
}
