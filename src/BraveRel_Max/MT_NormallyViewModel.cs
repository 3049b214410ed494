/*
 * Drives the colour sub page that MixTopViewModel opens for both normally-lit and breath modes.
 * Loading enables the page and runs OPEN. CLOSE makes MixTopViewModel release its bindings on the
 * selected key button and then disables the page. OPEN, SAVE and CANCEL are accepted but change
 * nothing.
 */
using Microsoft.Win32;
using System;
using Helpers;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    /// <summary>
    /// 上混光键盘-常亮模式-视图模型
    /// </summary>
    public class MT_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static MT_NormallyViewModel instance = null;
        /// <summary>
        /// Created on the first get if none exists; the setter can replace it, and a null value is
        /// rebuilt on the next get.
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

        /// <summary>
        /// 页面加载命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("OPEN");
        }
        /// <summary>
        /// 页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" and "CLOSE" both match. A string that names no
            // member makes Enum.Parse throw, and a non-string parameter fails the cast.
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);

            switch (cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                {
                    break;
                }
                case MT_NormallyPageCMD.SAVE:
                {
                    break;
                }
                case MT_NormallyPageCMD.CANCEL:
                {
                    break;
                }
                case MT_NormallyPageCMD.CLOSE:
                {
                    // Bindings are released before disabling, so the key button keeps the colour,
                    // mode and active state last set through this page.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break; 
                }
            }
        }
    }
}
