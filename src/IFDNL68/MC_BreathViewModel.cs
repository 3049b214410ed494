/*
 * Exposes the breath lighting settings (speed, RGB colour and a custom-colour flag) for binding.
 * The values are kept in NavigationViewModel.Instance.mixCircle.breath, not in fields of this
 * class, and are packed into rows of the connected device's send buffer. The speed and colour
 * setters increment newTaskID only when a stored value changes, while IsCustomRGB increments it on
 * every assignment. OPEN creates the page thread on first use, sets mre, selects BREATH as MC_Mode
 * and enables the page, and CLOSE resets mre and disables it. Each PageThread_Proc call writes at
 * most one row of the 512-row buffer.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        private static MC_BreathViewModel _instance;

        /// <summary>
        /// Built on first read. Assigning null makes the next read build a fresh instance, and
        /// assigning another object replaces the one every caller sees.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BreathViewModel();
                }

                return _instance;
            }
            set => _instance = value;
        }

        #region 页面属性
        /// <summary>
        /// The speed is stored as a ushort, so the setter wraps out-of-range values: -1 is stored
        /// as 65535 and 70000 as 4464.
        /// </summary>
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored bytes on every read. The setter
        /// compares only R, G and B, so a brush that differs only in alpha changes nothing. Value
        /// must not be null, because value.Color is read unconditionally.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                                                     NavigationViewModel.Instance.mixCircle.breath.g,
                                                     NavigationViewModel.Instance.mixCircle.breath.b));
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Increments newTaskID even when the same byte is assigned again.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region 页面命令
        /// <summary>
        /// Loading the page goes through the same OPEN path as an explicit command.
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
            // The parse ignores case, so "open" also matches. A name outside MC_BreathPageCmd
            // throws ArgumentException, and a non-string parameter fails the cast.
            MC_BreathPageCmd eStatus = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (String)parameter, true);

            switch (eStatus)
            {
                case MC_BreathPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread; later OPENs reuse it and
                        // only set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();
                        // 进入页面立即设置模式
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case MC_BreathPageCmd.CLOSE:
                    {
                        // Leaves MC_Mode and the stored breath settings as they are.
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills the row at writeAddr with 8 and 11 in bytes 0 and 1, 3 in byte 3, the speed
        /// little-endian in bytes 4 and 5, then the flag and colour in bytes 8 to 11. Bytes 2, 6
        /// and 7 keep whatever the row already held. Nothing is queued while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // A speed of 300 (0x012C) gives byte 4 = 0x2C and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // The write position wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
