/*
 * Backs the single-key sub-page of the mix lighting page. Loading it enables the page, and its
 * page command handles SAVE and CLOSE. SAVE passes the SINGLE mode to
 * MixEnterViewModel.Instance.ME_Save, which stores the current key's settings and queues a device
 * record. Both commands then deselect the shared current key and reload its button from the stored
 * data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helpers;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// 三步执行页面的 ViewModel
    /// View-Model对应： ME_Single.xaml - ME_SingleViewModel.cs
    /// </summary>
    public class ME_SingleViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance and then reused; the setter can replace it.
        /// </summary>
        private static ME_SingleViewModel instance;
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (ME_SingleViewModel.instance == null)
                {
                    ME_SingleViewModel.instance = new ME_SingleViewModel();
                }
                return ME_SingleViewModel.instance;
            }
            set
            {
                ME_SingleViewModel.instance = value;
            }
        }


        #region 构造函数
        public ME_SingleViewModel() 
        {            
        }
        #endregion


        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }



        #region 页面指令
        override public void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_SinglePageCMD member, matched
            // case-insensitively. Any other text makes Enum.Parse throw, and a non-string
            // parameter fails the cast.
            ME_SinglePageCMD flag = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (String)parameter, true);
            switch (flag)
            {
                // ME_Save runs first, so the ReloadKey call that follows shows the values it just
                // stored. SAVE leaves IsEnabled as it is, unlike CLOSE.
                case ME_SinglePageCMD.SAVE:
                    //判断灯模式 
                    MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {//执行后退出按键状态
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;

                case ME_SinglePageCMD.CLOSE:
                    // CLOSE disables this page and stores nothing; the key is still deselected and
                    // redrawn from the stored data.
                    this.IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {//执行后退出按键状态
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
            }


        }// public void PageCmd_Execute(object parameter)
        #endregion //页面指令

    }// class ME_SingleViewModel
}
