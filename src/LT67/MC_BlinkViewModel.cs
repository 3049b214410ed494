/*
 * Exposes the blink record inside NavigationViewModel.Instance.mixCircle as a speed, an RGB brush
 * and a custom-colour flag. It reads and writes the shared record directly, so other readers of
 * mixCircle stay in step. Changes that alter the record bump the inherited newTaskID. OPEN starts
 * the page thread on first use, sets mre, selects BLINK as MC_Mode and enables the page, while
 * CLOSE resets mre and disables it. PageThread_Proc writes the current values into the next row of
 * the connected device's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private static MC_BlinkViewModel _instance;
        /// <summary>
        /// The first read creates the instance. The setter allows replacement, and a null value is
        /// rebuilt on the next get.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_BlinkViewModel();

                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// Values are narrowed to UInt16, so 65537 stores 1. A repeated value leaves newTaskID
        /// alone.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The getter returns a new opaque brush each time. The setter ignores the incoming alpha,
        /// compares channel by channel, and bumps newTaskID once if any of R, G or B changed; a
        /// null brush raises NullReferenceException.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                SolidColorBrush s = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r,
                    NavigationViewModel.Instance.mixCircle.blink.g,
                    NavigationViewModel.Instance.mixCircle.blink.b));
                return s;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    ++newTaskID;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }
            // There is no equality check here, so every set bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                ++newTaskID;
            }
        }

        #region Func
        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes the page's NaviEnum value as decimal text, not as an OPEN or CLOSE name.
            PageCmd.Execute(((int)NaviEnum.MC_Blink).ToString());
        }

        //子界面指令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. Digit strings are accepted too and map to the member with that
            // number, so text matching neither case runs nothing. A non-string parameter fails the
            // cast.
            switch ((MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        // Starts the thread once. CLOSE leaves tPage set, so reopening just sets
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        ++newTaskID;

                        IsEnabled = true;
                    }
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    {
                        // The settings and the thread are kept; only mre and IsEnabled change.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion Func

        #region Others
        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is written. Otherwise the row at writeAddr is filled,
            // and this method does not write bytes 2, 6 or 7.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)8;

                // Speed is split low byte first: for 513 (0x0201), byte 4 gets 0x01 and byte 5
                // gets 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);

                // Byte 8 takes the flag as stored. Bytes 9 to 11 take R, G and B, each from a
                // newly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // After the increment, the remainder wraps 512 to 0, so the index stays within 0
                // to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion Others
    }
}
