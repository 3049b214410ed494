/*
 * Runs the normal-mode sub-page of the mix-top LED editor as one lazily created shared instance.
 * Loading enables the page and routes "Open" through the page command. Closing hands the edited
 * key back to MixTopViewModel, then disables the page.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Pro64
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        #region 單一實例
        private static MT_NormallyViewModel instance;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (instance == null) instance = new MT_NormallyViewModel();

                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region 載入事件 1
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("Open");
        }
        #endregion

        #region 頁面導向選擇
        public override void PageCmd_Execute(object parameter)
        {
            // Names match the enum ignoring case, so "Open" reaches OPEN, and an unknown name
            // makes Enum.Parse throw; OPEN, SAVE and CANCEL take no action here.
            switch ((MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true))
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // Unbinding first leaves the edited key holding its last values before the
                    // page is disabled.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion
    }
}
