/*
 * Keeps one shared view model for a keyboard page, created lazily on first read. Loading enables
 * the page and hands a looked-up command name to the page-command handler. That handler parses the
 * name as a page command, and only a close command does any work: it clears the current LED
 * binding on the mix-top view model and disables the page.
 */
using Helpers;
using ObfuscatorRuntime;
using System;

namespace RenraDex.Keyboard.ID68
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel _ins;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                // Created on first read; setting null makes the next read build a fresh instance.
                if (_ins == null)
                {
                    _ins = new MT_NormallyViewModel();
                }
                return _ins;
            }
            set
            {
                _ins = value;
            }
        }
        public MT_NormallyViewModel()
        {
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute(HiddenStrings.Get(16800));
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A name matching no member throws ArgumentException, and a
            // non-string parameter throws InvalidCastException.
            var pageCMD = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (pageCMD)
            {
                // Open, save and cancel parse successfully but change nothing.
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
