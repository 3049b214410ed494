/*
 * View model for the page MixTopViewModel opens for NORMALLY and BREATH. Loading enables it and
 * runs OPEN, which does nothing more. CLOSE releases the key MixTopViewModel bound to the page, so
 * that key keeps the values it last showed, and then disables the page. SAVE and CANCEL are
 * accepted and do nothing.
 */
using System;
using Helpers;

namespace RenraDex.Keyboard.Pro84
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel _instance = null;

        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MT_NormallyViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public MT_NormallyViewModel() : base()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("OPEN");
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a MT_NormallyPageCMD member name, matched ignoring case;
            // Enum.Parse throws for any other string.
            switch ((MT_NormallyPageCMD)(Enum.Parse(typeof(MT_NormallyPageCMD), (String)parameter, true)))
            {
                case MT_NormallyPageCMD.OPEN:
                    break;

                case MT_NormallyPageCMD.CLOSE:
                    {
                        MixTopViewModel.Instance.CurLed_ClearBinding();
                        IsEnabled = false;
                        break;
                    }

                case MT_NormallyPageCMD.SAVE:
                    break;

                case MT_NormallyPageCMD.CANCEL:
                    break;
            }
        }
    }
}
