/*
 * Runs the colour sub-page opened for a top-panel LED. Loading enables the page through the OPEN
 * command. CLOSE asks MixTopViewModel to release its bindings on the current key, which keeps the
 * edited values on that key, and then disables this page.
 */
using System;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MT_NormallyViewModel _instance;    // 保存类的实例

        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MT_NormallyViewModel();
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
            // The parameter must be a string naming an MT_NormallyPageCMD member, matched ignoring
            // case; anything else makes Enum.Parse throw.
            MT_NormallyPageCMD pram = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (String)parameter, true);
            switch (pram)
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
