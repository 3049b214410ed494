/*
 * Drives a page view model reached through a shared, lazily created instance. Loading enables the
 * page and sends OPEN through the same command handler the page uses. CLOSE clears the current LED
 * binding on MixTopViewModel and disables the page.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.SK87
{
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        #region Instance
        private static MT_NormallyViewModel m_instance;
        public static MT_NormallyViewModel Instance
        {
            // Built on first read if nothing was set; assigning null makes the next read build a
            // fresh one.
            get { if (m_instance == null) m_instance = new MT_NormallyViewModel(); return m_instance; }
            set { m_instance = value; }
        }
        #endregion

        public MT_NormallyViewModel() : base()
        {
        }

        #region Loaded事件
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());
        }
        #endregion

        #region 页面功能
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "close" finds CLOSE; an unknown name makes Enum.Parse
            // throw.
            MT_NormallyPageCMD type = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (type)
            {
                case MT_NormallyPageCMD.OPEN: break;
                case MT_NormallyPageCMD.SAVE: break;
                case MT_NormallyPageCMD.CANCEL: break;
                default:
                    // Only CLOSE acts; OPEN, SAVE and CANCEL do nothing.
                    if (type == MT_NormallyPageCMD.CLOSE)
                    {
                        MixTopViewModel.Instance.CurLed_ClearBinding();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion
    }
}
