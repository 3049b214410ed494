/*
 * Drives the sub-page shown while a mixed-top key is being edited. Loading enables the page and
 * runs OPEN. A CLOSE command hands cleanup back to MixTopViewModel, which releases the edited
 * key's bindings, before this page disables itself.
 */
using System;
using Helpers;

namespace RenraDex.Keyboard.SK61
{
    //协议文档：SK61_先锋RGB_API Version 1.4.0.PDF  3.1.2 混合顶部 第3-6页
    public class MT_NormallyViewModel : ViewModelBase
    {
        static MT_NormallyViewModel instance;
        /// <summary>
        /// Creates one shared instance lazily on first read. The public setter and constructor let
        /// another instance take its place.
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

        override public void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute(MT_NormallyPageCMD.OPEN.ToString());
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A null, non-string or unknown parameter makes Enum.Parse throw
            // before the switch runs.
            MT_NormallyPageCMD pageCmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), parameter as string, true);

            switch (pageCmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // Releases the edited key's bindings first, so the key keeps its last color,
                    // mode and active state after the page closes.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
    }
}
