/*
 * Backs a keyboard page view through a lazily created shared instance. Loading the view enables it
 * and sends "OPEN" through the same string-based page-command dispatch, where only CLOSE acts: it
 * clears the LED binding on the shared MixTopViewModel and disables the page.
 */
using RenraDex.Helpers;
using System;
using System.Timers;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK108
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel _Instance;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                // Created on first read; assigning null through the setter makes the next read
                // build a fresh instance.
                if (_Instance == null)
                {
                    _Instance = new MT_NormallyViewModel();
                }

                return MT_NormallyViewModel._Instance;
            }
            set
            {
                MT_NormallyViewModel._Instance = value;
            }
        }

        public MT_NormallyViewModel() : base()
        {

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;//数据加载完成后，将窗体IsEnable=true；

            this.PageCmd_Execute("OPEN");
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "close" gives CLOSE; an unknown name throws
            // ArgumentException and a non-string parameter throws InvalidCastException.
            MT_NormallyPageCMD command = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);

            switch (command)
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
                default:
                    break;
            }
        }
    }
}
