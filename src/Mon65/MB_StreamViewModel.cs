/*
 * Backs the stream lighting page by binding StreamSpeed to the shared mixButtom.stream.speed1
 * field and writing it into rows of the HID send buffer. OPEN creates the page thread once, sets
 * MB_Mode to 0x05 and increments newTaskID. CLOSE resets mre and clears IsEnabled. When
 * PageThread_Proc runs with a connection selected, it adds one row and steps the ring index.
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
    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel _instance;
        /// <summary>
        /// Lazily built on the first read. Assigning null makes the next read construct a fresh
        /// instance.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new MB_StreamViewModel(); }
                return _instance;
            }
            set
            { _instance = value; }
        }

        #region Models

        /// <summary>
        /// The setter compares before storing, so an equal value does nothing. A value outside 0 to
        /// 65535 is cut to ushort, so 65540 is stored as 4.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Object

        /// <summary>
        /// The load command reuses the OPEN branch through PageCmd.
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
            MB_StreamPageCmd request = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            // The switch covers OPEN and CLOSE. Any other member, if present, matches no case.
            switch (request)
            {
                case MB_StreamPageCmd.OPEN:

                    // PageThreadInit is called only while tPage is null, so later OPENs reuse the
                    // first tPage.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x05;//灯效模式0:关闭1:闪烁2:常亮3:轻松灯效4:直接指令5:流光 6:星火7:滚动8:涟漪9:风车，业务操作
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_StreamPageCmd.CLOSE:

                    // Closing leaves tPage and MB_Mode unchanged.
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole write, and writeAddr stays where it was.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Byte 2 is filled from mixButtom.mode, after the fixed 8 and 5 in bytes 0 and 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is stored low byte first. For 512 (0x0200), byte 3 is 0x00 and byte 4
                // is 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);

                // Incrementing and taking the modulo by HID_SENDBUF_LEN_512 wraps the index past
                // the last slot to 0, where the next row overwrites the oldest one.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= DataLength.HID_SENDBUF_LEN_512;
            }
        }

        #endregion
    }
}
