/*
 * Page view model reached through a lazily created shared instance. Loading the page enables it
 * and runs the OPEN command. Page commands arrive as strings and are parsed into
 * MT_NormallyPageCMD, and only CLOSE acts: it clears the LED binding on the shared MixTopViewModel
 * and disables the page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// A read creates the instance when none exists. Setting it to null makes the next read
        /// build a new one.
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
            set { instance = value; }
        }
        private static MT_NormallyViewModel instance;

        public MT_NormallyViewModel()
        {
        }

        #region Command

        /// <summary>
        ///     Page页面加载完成后执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true; //启用此功能
            // Load goes through the same command path, but the OPEN case does nothing.
            PageCmd_Execute("OPEN");
        }

        /// <summary>
        /// 页事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "close" matches CLOSE. A non-string parameter fails the
            // cast, and a null or unknown name throws.
            switch (
                (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true))
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    {
                        //移除值更新通知
                        MixTopViewModel.Instance.CurLed_ClearBinding();
                        // This undoes the enable set in LoadedCmd_Execute.
                        IsEnabled = false;
                    }
                    break;
            }
        }

        #endregion
    }

}
