/*
 * Backs the star lighting page by exposing two shared values from mixButtom.star, speed1 as
 * StarSpeed and speed2 as StarCnt, and packing both into a HID send-buffer row. OPEN starts the
 * page thread the first time, sets MB_Mode to 0x06 and increments newTaskID. CLOSE resets mre and
 * disables the page. While a connection is selected, PageThread_Proc writes one row of both values
 * and advances the ring index.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;

using Helpers;
using Structs;

namespace RenraDex.Keyboard.Mon65
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel _instance;
        /// <summary>
        /// Created on the first read. The setter allows replacement, and after a null assignment
        /// the next read creates a new instance.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new MB_StarViewModel(); }
                return _instance;
            }
            set
            { _instance = value; }
        }

        #region Models

        /// <summary>
        /// Reads and writes mixButtom.star.speed1. The int is cast to ushort on store, so 70000
        /// becomes 4464, and an unchanged value is ignored.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Stored in mixButtom.star.speed2. Like StarSpeed, it is truncated to ushort and
        /// increments newTaskID only when the value differs.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Object

        /// <summary>
        /// Loading the view sends "OPEN" through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case but throws on text that is not a member name.
            MB_StarPageCmd request = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            // Only OPEN and CLOSE are acted on. Any other member would pass through untouched.
            switch (request)
            {
                case MB_StarPageCmd.OPEN:

                    // The null test on tPage limits PageThreadInit to the first OPEN. Later OPENs
                    // only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x06;//灯效模式0:关闭1:闪烁2:常亮3:轻松灯效4:直接指令5:流光 6:星火7:滚动8:涟漪9:风车，业务操作
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_StarPageCmd.CLOSE:

                    // CLOSE leaves tPage and MB_Mode as they were.
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, the method writes no row and does not move writeAddr.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Bytes 0 and 1 take the fixed 8 and 5, and byte 2 takes mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Both values go out little-endian. A StarSpeed of 258 (0x0102) gives byte 3 =
                // 0x02 and byte 4 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // StarCnt follows in bytes 5 and 6. For 20 (0x0014), byte 5 is 0x14 and byte 6 is
                // 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);

                // The row is committed by stepping writeAddr and wrapping it with
                // HID_SENDBUF_LEN_512, so the slot after the last one is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= DataLength.HID_SENDBUF_LEN_512;
            }
        }

        #endregion
    }
}
