/*
 * Shared view model that enables itself on load by running its OPEN command; CLOSE calls
 * CurLed_ClearBinding on the MixTopViewModel instance and disables it.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        #region 单例
        private static MT_NormallyViewModel instance = null;
        public static MT_NormallyViewModel Instance
        {
            get
            {
                // Created on first read; setting it to null makes the next read build a new one.
                if (instance == null)
                {
                    instance = new MT_NormallyViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion
        public MT_NormallyViewModel()
        {

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
            PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "close" selects CLOSE; an unknown name throws
            // ArgumentException and a non-string parameter throws InvalidCastException.
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmd)
            {
                // OPEN, SAVE and CANCEL currently change nothing.
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    this.IsEnabled = false;
                    break;
            }
        }
    }
}
