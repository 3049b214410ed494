/*
 * Exposes the donut lighting settings of the mix button as bindable properties and streams them to
 * the connected device. The properties hold no state of their own: each one reads and writes
 * NavigationViewModel.Instance.mixButtom.donut, and changes bump newTaskID. Opening the page
 * starts the page thread once, switches MB_Mode to DONUT and enables the page. Each time
 * PageThread_Proc runs, it packs the speed, the custom-RGB flag and the color into one row of the
 * active connection's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.LT67
{
    public class MB_DonutViewModel : ViewModelBase
    {
        private static MB_DonutViewModel _instance = null;

        /// <summary>
        /// Created on first read. The setter can replace the instance; after it is set to null, the
        /// next read builds a new one.
        /// </summary>
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_DonutViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Stored as a 16-bit value, so the cast truncates in the default unchecked context: 70000
        /// is stored as 4464 and -1 as 65535. newTaskID is bumped only when the incoming value
        /// differs from the stored one.
        /// </summary>
        public int DonutSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// A new brush is built from the stored r, g and b on every read, and FromRgb gives it full
        /// opacity. Writes are dropped while IsEnabled is false, the alpha of the incoming brush is
        /// ignored, and newTaskID moves only if a channel actually changed.
        /// </summary>
        public System.Windows.Media.SolidColorBrush DonutColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r,
                    NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one bumps newTaskID even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the view goes through the same OPEN command as an explicit open.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be a string naming an MB_DonutPageCmd member, matched ignoring case,
        /// so "open" works. Any other name makes Enum.Parse throw, and a non-string parameter fails
        /// on the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_DonutPageCmd _cmd = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);

            switch (_cmd)
            {
                case MB_DonutPageCmd.OPEN:
                    // tPage is null only before the first open, so reopening reuses the running
                    // page thread instead of starting another.
                    if (tPage == null)
                        this.PageThreadInit(30);   // 30ms
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.DONUT;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                // CLOSE resets mre and disables the page, so DonutColor writes are ignored until
                // the next OPEN.
                case MB_DonutPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills the row at writeAddr of the
        /// active connection's send buffer: bytes 0 and 1 get fixed values, byte 2 the mode, bytes
        /// 4-5 the speed (low byte first), byte 8 the custom flag and bytes 9-11 the color. Bytes
        /// 3, 6 and 7 are not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    1] =                 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] =                 (byte)MB_MODE_CMD.DONUT;   // 19: DONUT Mode (0x13)

                // A speed of 300 (0x012C) goes out as 0x2C in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)DonutSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = (byte)(DonutSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    8] = IsCustomRGB;
                // Each channel reads DonutColor again, which builds a fresh brush from the stored
                // bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    11] = DonutColor.Color.B;
                // The row index advances only after the row is complete and wraps at 512, so index
                // 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .writeAddr %= 512;
            }
        }
    }
}
