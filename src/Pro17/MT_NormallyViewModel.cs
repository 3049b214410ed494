/*
 * Keeps the page state of a mix-top sub-page. Loading enables the page and runs OPEN. Only CLOSE
 * does any work: it releases the selected light's bindings in the shared MixTopViewModel and then
 * disables the page.
 */
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Pro17
{
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        #region 属性
        private static MT_NormallyViewModel _Instance;

        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MT_NormallyViewModel();

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        #endregion

        public MT_NormallyViewModel()
        {

        }

        #region OnLoadedCmd
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("Open");
        }
        #endregion

        #region PageCmd
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so the "Open" sent on load matches OPEN. A string that names
            // no value of the enum throws.
            MT_NormallyPageCMD _cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);

            switch (_cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // CurLed_ClearBinding writes the view model's values back into the button as
                    // it unbinds it, so the edits made on this page stay visible after the page
                    // closes.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
