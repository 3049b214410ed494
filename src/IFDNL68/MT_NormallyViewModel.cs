/*
 * Backs a sub-page of the top marquee LED settings. Loading enables the view and runs the OPEN
 * command. The CLOSE command calls MixTopViewModel.Instance.CurLed_ClearBinding to release the
 * selected LED, then disables the view. OPEN, SAVE and CANCEL are parsed but change nothing.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        #region 对象 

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
            set { _instance = value; }
        }


        #endregion

        public MT_NormallyViewModel() : base()
        {

        }

        /// <summary>
        /// Loaded 回调函数
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("Open");
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here, so the "Open" sent from LoadedCmd_Execute matches
            // OPEN. A non-string parameter arrives as null and makes Parse throw
            // ArgumentNullException, and an unknown name throws ArgumentException.
            MT_NormallyPageCMD functionCmd = (MT_NormallyPageCMD)(System.Enum.Parse(typeof(MT_NormallyPageCMD), (parameter as string), true));
            switch (functionCmd)
            {
                // 界面开启
                case MT_NormallyPageCMD.OPEN:
                    break;
                // 保存
                case MT_NormallyPageCMD.SAVE:
                    break;
                // 取消
                case MT_NormallyPageCMD.CANCEL:
                    break;
                // 子界面关闭
                case MT_NormallyPageCMD.CLOSE:
                    // Releasing the selection first leaves the button holding its last bound
                    // values as local values, and it stops following MixTopViewModel's properties
                    // before this view is disabled.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
    }

}
