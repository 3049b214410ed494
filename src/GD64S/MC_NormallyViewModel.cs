/*
 * Backs the normally page. Its color and custom-color flag read and write the normally entry of
 * the shared NavigationViewModel.Instance.mixCircle. Opening the page starts or releases its page
 * thread, sets MC_Mode to NORMALLY and bumps newTaskID; closing resets mre and disables the page.
 * PageThread_Proc writes a frame holding the flag and the three color channels into the connected
 * device's send buffer and advances the write row. No speed is kept here, so offsets 4 and 5 of
 * the frame are not written.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Web;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        #region 对象

        static MC_NormallyViewModel instance;
        /// <summary>
        /// Created on first read if none exists; assigning replaces the shared instance.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return MC_NormallyViewModel.instance;
            }
            set
            {
                MC_NormallyViewModel.instance = value;
            }
        }
        #endregion

        /// <summary>
        /// Each get builds a new brush from the stored r, g and b, always fully opaque since alpha
        /// is not stored.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                    NavigationViewModel.Instance.mixCircle.normally.g,
                    NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Only the RGB channels are compared. A brush that differs only in alpha leaves
                // everything unchanged and raises no notification.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raised after the store so that bound views read the getter again and pick up
                    // the new brush.
                    NotifyPropertyChanged("NormallyColor");
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            // Always bumps newTaskID, even when the same flag is written again.
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        #region 页面通用命令
        /// <summary>
        /// 页面切换时发送报文
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(GD64S.RedundanceEnum.SYNC_DELAY);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to MC_NormallyPageCmd with case ignored. An unknown
            // name throws, and members other than OPEN and CLOSE do nothing.
            MC_NormallyPageCmd cmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening reuses the
                    // existing thread and mre.Set just releases it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 no frame is built and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // initheader
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // The constant 7 goes at offset 3 for this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                //break_0_info
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;     //是否自定义颜色(0关1开8)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;    //R(9)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;    //G(10)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;   //B(11)

                // Advance and wrap: writeAddr 511 becomes 512, then 0 after the modulo.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}
