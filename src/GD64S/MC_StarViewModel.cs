/*
 * Backs the star lighting page, where StarSpeed reads and writes the star entry of the shared
 * NavigationViewModel.Instance.mixCircle. Opening the page starts or releases the page thread,
 * sets MC_Mode to STAR and bumps newTaskID; closing resets mre and disables the page.
 * PageThread_Proc writes a frame of fixed header bytes, mode byte 6 and the speed into the
 * connected device's send buffer, then advances the row.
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
    public class MC_StarViewModel : ViewModelBase
    {
        static MC_StarViewModel instance;
        /// <summary>
        /// Created lazily on first read; the setter swaps the shared instance.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StarViewModel();
                }
                return MC_StarViewModel.instance;
            }
            set
            {
                MC_StarViewModel.instance = value;
            }
        }

        /// <summary>
        /// Truncated to ushort on write, so -2 is stored as 65534. An unchanged value leaves
        /// newTaskID alone.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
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
            // A non-string parameter fails the cast, and a string naming no MC_StarPageCmd member
            // makes Enum.Parse throw. Case is ignored.
            MC_StarPageCmd cmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StarPageCmd.OPEN:
                    // Guarded so the page thread is set up once; later OPENs only release it with
                    // mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No frame is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // initheader
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // Offset 3 is fixed at 6 for this page, and offset 2 is not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                //break_0info
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed);                                                 //速度(低位在前4)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StarSpeed) >> 8);  //速度(高位在后5)

                // Moves to the next of the 512 rows, wrapping 511 back to 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}
