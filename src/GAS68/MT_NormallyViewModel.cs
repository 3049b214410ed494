/*
 * Drives the normal-color sub page of the upper key area through one lazily created shared
 * instance. Loading enables the page and runs OPEN; the CLOSE command asks
 * MixTopViewModel.Instance to release the key it is editing and then disables this page.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Xml.Serialization;

namespace RenraDex.Keyboard.GAS68
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        /// <summary>为解决WPF性能的问题，静态的操作应该使用单例，此外访问也比较方便</summary>
        private static MT_NormallyViewModel _instance;
        /// <summary>
        /// 为解决WPF性能的问题，静态的操作应该使用单例，此外访问也比较方便
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get {
                // Created on first read; the setter can replace the shared instance that later
                // readers get.
                if (_instance == null) {
                    _instance = new MT_NormallyViewModel();
                } return _instance;
            }
            set { _instance = value; }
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
        /// 页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {

            // Parsing ignores case; a string that names no MT_NormallyPageCMD makes Enum.Parse
            // throw, and a non-string parameter fails the cast.
            MT_NormallyPageCMD pageCmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (pageCmd) {
                case MT_NormallyPageCMD.OPEN:

                    break;
                case MT_NormallyPageCMD.SAVE:



                    break;
                case MT_NormallyPageCMD.CANCEL:




                    break;
                case MT_NormallyPageCMD.CLOSE:

                    // The key's bindings are cleared before the page is disabled, and
                    // CurLed_ClearBinding writes the edited values back onto the key, so it keeps
                    // what this page set.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
    }
}
