/*
 * Drives the normal-mode page through one shared, lazily created view model instance. Loading
 * enables the view and routes an OPEN command through the same string-based page command handler
 * that the UI uses, so every command path is parsed identically. CLOSE ties this view to the
 * shared top view model by clearing its current LED binding before disabling itself.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// 普通模式界面交互逻辑
    /// </summary>
    public class MT_NormallyViewModel : ViewModelBase
    {
        private static MT_NormallyViewModel m_instance;
        /// <summary>
        /// Created on first read while null; the setter can replace it, and assigning null makes
        /// the next read build a fresh instance.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new MT_NormallyViewModel();
                return m_instance;
            }
            set
            {
                m_instance = value;
            }
        }

        public MT_NormallyViewModel()
        {
        }

        #region 初始化界面

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            // Sent as a string because PageCmd_Execute casts its parameter to string before
            // parsing.
            this.PageCmd_Execute(mt_normally_page_cmd.OPEN.ToString());
        }
        #endregion

        #region 界面事件

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN; a name outside the enum or a
            // non-string parameter throws before the switch runs.
            var enumCmd = (mt_normally_page_cmd)Enum.Parse(typeof(mt_normally_page_cmd), (string)parameter, true);
            switch (enumCmd)
            {
                case mt_normally_page_cmd.OPEN:
                    {
                        break;
                    }
                case mt_normally_page_cmd.SAVE:
                    {
                        break;
                    }
                case mt_normally_page_cmd.CANCEL:
                    {
                        break;
                    }
                case mt_normally_page_cmd.CLOSE:
                    {
                        // Clears the LED binding on the shared top view model before this view is
                        // disabled.
                        MixTopViewModel.Instance.CurLed_ClearBinding();
                        this.IsEnabled = false;
                        break;
                    }
            }
        }
        #endregion
    }
}
