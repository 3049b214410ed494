/*
 * Backs the normal-mode colour settings sub-page of the mix-top lighting screen as a lazily
 * created shared instance. Loading enables the page and runs the OPEN command. Only CLOSE does
 * anything: it detaches the selected key in MixTopViewModel from its bindings, keeping the values
 * it shows, and then disables this page.
 */
using RenraDex.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// MT键盘键帽普通模式功能设计
    /// 开关开启状态下,键帽的显示颜色设置,包括R,G,B的值,设置相关参数  R, G, B
    /// </summary>
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MT_NormallyViewModel _Instance;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MT_NormallyViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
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
        /// <summary>
        /// "普通模式任务命令
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MT_NormallyPageCMD member, matched ignoring
            // case. Any other string makes Enum.Parse throw, and a non-string makes the cast
            // throw.
            MT_NormallyPageCMD pageCMD = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (pageCMD)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // Runs before disabling, so the selected key keeps its last colour, mode and
                    // on state when its bindings are removed.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
    }
}
