/*
 * Backs the ripple lighting page by exposing the shared mixButtom.ripple.speed1 value as
 * RippleSpeed and writing it into HID send-buffer rows. OPEN starts the page thread once, sets
 * MB_Mode to 0x08 and increments newTaskID. CLOSE resets mre and clears IsEnabled. While a
 * connection is selected, each PageThread_Proc call writes one row and moves the ring index on.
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
    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel _instance;
        /// <summary>
        /// Lazily created on first read. Assigning null through the setter makes the next read
        /// build a new instance.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new MB_RippleViewModel(); }
                return _instance;
            }
            set
            { _instance = value; }
        }

        #region Models

        /// <summary>
        /// Exposed as int but stored as ushort. An equal value is ignored. A value outside 0 to
        /// 65535 is truncated by the cast, so 70000 is stored as 4464 and -1 as 65535.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #endregion

        #region Object

        /// <summary>
        /// Loading the view runs the OPEN branch through PageCmd.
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
            MB_RipplePageCmd request = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true);
            // Only OPEN and CLOSE are handled. Another member, if the enum has one, falls through
            // with no effect.
            switch (request)
            {
                case MB_RipplePageCmd.OPEN:

                    // tPage is created only while it is null, so reopening after CLOSE keeps the
                    // same tPage.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x08;//灯效模式0:关闭1:闪烁2:常亮3:轻松灯效4:直接指令5:流光 6:星火7:滚动8:涟漪9:风车，业务操作
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_RipplePageCmd.CLOSE:

                    // Closing touches only mre and IsEnabled. The thread object and MB_Mode
                    // remain.
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, the method writes nothing and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Bytes 0 and 1 hold the fixed 8 and 5. Byte 2 is read from mixButtom.mode, not
                // from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes little-endian into bytes 3 and 4. For 300 (0x012C), byte 3 is
                // 0x2C and byte 4 is 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);

                // Advancing and wrapping with HID_SENDBUF_LEN_512 means the next call fills the
                // following slot, and the slot after the last one is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= DataLength.HID_SENDBUF_LEN_512;
            }
        }

        #endregion
    }
}
