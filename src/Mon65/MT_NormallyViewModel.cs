/*
 * Backs the sub-page opened from the mix-top LED editor for a selected key. It is reached through
 * a lazily created shared instance. Loading enables it and runs the OPEN page command. Closing
 * hands the selected button back to MixTopViewModel before disabling the page.
 */
using RenraDex.Keyboard.Mon65;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Mon65
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel _instance;

        public static MT_NormallyViewModel Instance
        {
            get
            {
                // 如果实例尚未创建
                if (_instance == null)
                {
                    _instance = new MT_NormallyViewModel();
                }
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
            // Parsing ignores case, so "close" matches CLOSE. A string naming no member throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            MT_NormallyPageCMD type = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (type)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // Detaching writes the current colour, mode and active state back onto the
                    // button and unchecks it.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
    }
}
