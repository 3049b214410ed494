/*
 * Holds the state of one keyboard page behind a single shared instance that is created on first
 * access. Loading enables the page and sends OPEN through the page command handler, where only
 * CLOSE acts: it clears the current LED binding on the shared MixTopViewModel and disables the
 * page.
 */
using RenraDex;
using RenraDex.Keyboard;
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// 视图模型：MT_NormallyViewModel
    /// </summary>
    public class MT_NormallyViewModel : ViewModelBase
    {
        //快速获取实例
        private static MT_NormallyViewModel _instance;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                //单例模式
                if (_instance == null)
                {
                    _instance = new MT_NormallyViewModel();
                }
                return MT_NormallyViewModel._instance;
            }
            // Assigning null makes the next read build a fresh instance.
            set { MT_NormallyViewModel._instance = value; }
        }
        public MT_NormallyViewModel()
        {
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
            // Loading reuses the page command path with OPEN.
            this.PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());
        }
        /// <summary>
        /// 处理页面按钮事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, but a non-string parameter or an unknown name throws.
            MT_NormallyPageCMD cmdtype = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmdtype)
            {
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    this.IsEnabled = false;
                    break;
                // OPEN lands here, so loading itself only sets IsEnabled.
                default:
                    break;
            }
        }
    }
}
