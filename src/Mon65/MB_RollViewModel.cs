/*
 * Backs the roll lighting page by mapping RollSpeed onto the shared mixButtom.roll.speed1 field
 * and serialising it into rows of the selected connection's HID send buffer. OPEN creates the page
 * thread on first use, puts 0x07 into MB_Mode and increments newTaskID. CLOSE resets mre and sets
 * IsEnabled to false. PageThread_Proc writes a single row per call, then moves writeAddr to the
 * next ring slot.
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
    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel _instance;
        /// <summary>
        /// Built on first access. The setter can swap the instance, and a null assignment causes a
        /// rebuild on the next read.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new MB_RollViewModel(); }
                return _instance;
            }
            set
            { _instance = value; }
        }

        #region Models

        /// <summary>
        /// The int value is narrowed to ushort on store, so 65536 becomes 0 and -2 becomes 65534.
        /// Setting the value already stored leaves newTaskID alone.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Object

        /// <summary>
        /// Opening on load reuses PageCmd with the "OPEN" parameter.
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
            MB_RollPageCmd request = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            // Just OPEN and CLOSE are switched on. Any other member would do nothing here.
            switch (request)
            {
                case MB_RollPageCmd.OPEN:

                    // tPage is checked for null so that PageThreadInit runs only once, even across
                    // repeated OPEN and CLOSE.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x07;//灯效模式0:关闭1:闪烁2:常亮3:轻松灯效4:直接指令5:流光 6:星火7:滚动8:涟漪9:风车，业务操作
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_RollPageCmd.CLOSE:

                    // Only mre and IsEnabled change on close. tPage and MB_Mode are kept.
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is queued while conn_index is -1, and writeAddr does not advance.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // After the fixed 8 and 5 in bytes 0 and 1, byte 2 takes mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is split low byte first. For 1000 (0x03E8), byte 3 is 0xE8 and byte 4
                // is 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);

                // The modulo by HID_SENDBUF_LEN_512 keeps writeAddr inside the buffer by wrapping
                // the index past the last slot back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= DataLength.HID_SENDBUF_LEN_512;
            }
        }

        #endregion
    }
}
