/*
 * Holds one shared view model for a page and routes its commands. Loading enables the page and
 * runs OPEN through the command handler. The handler acts on CLOSE only: it clears the current LED
 * binding on the shared MixTopViewModel and disables the page, while OPEN, SAVE and CANCEL do
 * nothing.
 */
using System;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.M64F
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        #region Window 相关
        /// <summary>
        /// 单件类实例
        /// </summary>
        private static MT_NormallyViewModel _instance = null;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                // The instance is created on first read. Setting it to null makes the next read
                // build a new one.
                if (_instance == null)
                    _instance = new MT_NormallyViewModel();
                return _instance;
            }
            set { _instance = value; }
        }
        public MT_NormallyViewModel()
        {

        }
        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;

            this.PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());
        }
        /// <summary>
        /// 页面操作命令（打开|保存|取消|关闭）
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched case-insensitively, so "close" selects CLOSE. A name outside the
            // enum makes Enum.Parse throw, and a parameter that is not a string fails the cast.
            var cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    this.IsEnabled = false;
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
            }
        }
        #endregion
    }
}
