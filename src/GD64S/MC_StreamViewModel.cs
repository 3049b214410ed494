/*
 * Backs the stream lighting page. StreamSpeed reads and writes the stream entry of the shared
 * NavigationViewModel.Instance.mixCircle, and each change bumps newTaskID. Opening starts the page
 * thread on first use, releases it through mre, sets MC_Mode to STREAM and bumps newTaskID;
 * closing resets mre and disables the page. PageThread_Proc queues one frame with fixed header
 * bytes, mode byte 5 and the speed, low byte first, in the connected device's send buffer.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Web;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_StreamViewModel : ViewModelBase
    {
        static MC_StreamViewModel instance;
        /// <summary>
        /// Created on first read; assigning replaces it for all later readers.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StreamViewModel();
                }
                return MC_StreamViewModel.instance;
            }
            set
            {
                MC_StreamViewModel.instance = value;
            }
        }

        /// <summary>
        /// The int is cast to ushort on write, so 65537 is stored as 1. An equal value skips both
        /// the store and the newTaskID bump.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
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
            // The parameter must be a string. The name is matched against MC_StreamPageCmd with
            // case ignored, and an unknown name throws.
            MC_StreamPageCmd cmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // Only the first OPEN sets up the thread. Each OPEN releases it with mre.Set,
                    // and CLOSE undoes that with mre.Reset.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1 nothing is queued and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // initheader
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // Offset 3 is fixed at 5 here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                //break_0info
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);                                                 //速度(低位在前4)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed) >> 8);  //速度(高位在后5)

                // Wraps the row index at 512 so it stays within 0..511.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}
