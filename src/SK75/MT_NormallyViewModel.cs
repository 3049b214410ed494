/*
 * Backs a page that, on load, enables itself and runs OPEN. On CLOSE it clears the current LED
 * binding held by MixTopViewModel.Instance and disables itself, while OPEN, SAVE and CANCEL are
 * parsed but change nothing.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        static private MT_NormallyViewModel _Instance;
        /// <summary>
        /// The shared instance is created on the first read and the setter can replace it. The
        /// public constructor still lets other instances exist beside it.
        /// </summary>
        static public MT_NormallyViewModel Instance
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

        /// <summary>
        /// Loading the page enables it and then runs OPEN through the command handler.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("OPEN");
        }

        public override void PageCmd_Execute(object parameter)
        {
            // string转枚举类型
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);

            // Only CLOSE has an effect. Parsing ignores case, and a name outside
            // MT_NormallyPageCMD makes Enum.Parse throw before the switch is reached.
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
                    IsEnabled = false;
                    break;
            }
        }
    }
}
