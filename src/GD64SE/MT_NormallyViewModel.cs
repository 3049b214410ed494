/*
 * View model with a lazily created singleton whose page commands arrive as strings. Each command
 * is parsed case-insensitively into MT_NormallyPageCMD. Loading enables the view model and runs
 * OPEN, and of the four commands only CLOSE does anything.
 */
using System;
using System.Windows;

using Helpers;

namespace RenraDex.Keyboard.GD64SE
{

    public class MT_NormallyViewModel : ViewModelBase
    {
        static MT_NormallyViewModel instance;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MT_NormallyViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public MT_NormallyViewModel()
        {
        }

        /// <summary>
        /// Enables the page before running OPEN, which changes nothing further.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("OPEN");
        }

        public override void PageCmd_Execute(object parameter)
        {
            switch ((MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true))
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                // Fixes MixTopViewModel's bound LED values onto the selected key and deselects it
                // before the page is disabled; OPEN, SAVE and CANCEL are accepted but do nothing.
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
    }
}
