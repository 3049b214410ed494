/*
 * Runs a page that is enabled when loaded and disabled when a close command arrives, which also
 * clears the current LED binding on the shared MixTopViewModel. Commands arrive as strings and are
 * parsed case-insensitively into MT_NormallyPageCMD values.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.U98
{
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MT_NormallyViewModel instance;

        /// <summary>
        /// The getter creates an instance on first read; setting null makes the next read create a
        /// new one.
        /// </summary>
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

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            // The stored string must name an MT_NormallyPageCMD member, or the parse throws.
            PageCmd_Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A null parameter makes Enum.Parse throw ArgumentNullException, and an unknown name
            // makes it throw ArgumentException.
            MT_NormallyPageCMD mT_NormallyPageCMD = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (mT_NormallyPageCMD)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                default:
                    // Of the parsed commands, only CLOSE changes state here. OPEN, SAVE and CANCEL
                    // simply break.
                    if (mT_NormallyPageCMD == MT_NormallyPageCMD.CLOSE)
                    {
                        MixTopViewModel.Instance.CurLed_ClearBinding();
                        IsEnabled = false;
                    }
                    break;
            }
        }
    }
}
