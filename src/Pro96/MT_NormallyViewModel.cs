/*
 * Enables this page model and opens it when loaded; its CLOSE command releases the selected key's
 * bindings in MixTopViewModel so that the key keeps its edited values, then disables the page.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel _instance;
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
            // The command string is matched to the enum names without regard to case, so "close"
            // and "CLOSE" both match. OPEN, SAVE and CANCEL take no action here.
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
                    IsEnabled = false;
                    break;
            }
        }
    }
}
