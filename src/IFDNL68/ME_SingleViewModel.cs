/*
 * Runs the single-key lighting subpage through the shared MixEnterViewModel.Instance. Loading the
 * page turns IsEnabled on. The page command either closes the subpage or saves in SINGLE mode
 * through ME_Save. In both cases, if a key is selected, it is deselected and redrawn from the
 * stored configuration by ReloadKey, using the stored column and row.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Ink;

namespace RenraDex.Keyboard.IFDNL68
{
    public class ME_SingleViewModel:ViewModelBase
    {
        #region 单例
        private static ME_SingleViewModel _instance;
        /// <summary>
        /// Created lazily on the first get. The setter can replace it, and the IsCustomRGB,
        /// CustomColor and ME_Save members read Instance rather than this object, so a replaced
        /// instance changes what they see.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_SingleViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region 构造函数
        public ME_SingleViewModel()
        {
        }
        #endregion

        #region 窗体加，窗体卸载
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        #endregion

        #region 窗口命令
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed ignoring case, so "close" and "Close" both match
            // CLOSE. A name that is not in ME_SinglePageCMD makes Enum.Parse throw, and so does a
            // null parameter.
            ME_SinglePageCMD type = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);

            switch (type)
            {
                case ME_SinglePageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                // Only CLOSE turns IsEnabled off. SAVE writes the settings and redraws the key,
                // but it leaves this page enabled.
                case ME_SinglePageCMD.SAVE:
                    {
                        MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
