/*
 * Binds the donut lighting settings stored on NavigationViewModel.Instance.mixButtom.donut (speed,
 * colour and custom-RGB flag) to the page, and while the page is open packs them into the active
 * connection's HID send buffer. Each setter that records a new value increments newTaskID. The
 * "OPEN" page command starts the page thread on first use, sets mre, switches MB_Mode to DONUT and
 * enables the page. "CLOSE" resets mre and disables it. PageThread_Proc writes one report row per
 * call into a 512-row ring and advances its write index.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Holds no settings of its own; every property reads and writes the shared donut settings on
    /// NavigationViewModel.Instance, so other code changing them is seen here on the next read.
    /// </summary>
    public class MB_DonutViewModel : Helpers.ViewModelBase
    {
        private static MB_DonutViewModel instance;
        /// <summary>
        /// Creates the shared instance lazily on first read. After the setter stores null, the next
        /// read builds a fresh one.
        /// </summary>
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_DonutViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Reads and writes speed1 directly. The change test compares the int before the ushort
        /// cast, so out-of-range values wrap: 70000 is stored as 4464, and -1 as 65535.
        /// </summary>
        public int DonutSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.donut.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    // newTaskID moves only when the stored speed actually changed.
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored r, g, b on every read. The setter
        /// ignores alpha, stores nothing while IsEnabled is false, and bumps newTaskID only when at
        /// least one channel differs.
        /// </summary>
        public System.Windows.Media.SolidColorBrush DonutColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r, NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R || NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G || NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B)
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
        /// Unlike the other setters, this one bumps newTaskID even when the same flag value is
        /// written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the page goes through the same path as an explicit "OPEN" command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter) { return true; }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" works. A non-string parameter fails the cast, and an
            // unknown name makes Enum.Parse throw.
            MB_DonutPageCmd cmd = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_DonutPageCmd.OPEN:
                    // tPage stays set after the first open, so later opens skip thread creation
                    // and only set mre.
                    if (tPage == null)
                    {
                        //输出模式页面打开时，开启独立线程以处理IO
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The mode is switched before newTaskID is bumped, so the bump follows the new
                    // DONUT mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_DonutPageCmd.CLOSE:
                    // Undoes the Set done by "OPEN". tPage is kept, so a later "OPEN" reuses it.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills the row at writeAddr: bytes 0–2
        /// are 0x08, 0x05 and 19, speed goes little-endian into 4–5, the custom flag into 8, and
        /// RGB into 9–11. Bytes 3, 6, 7 and those past 11 keep whatever the row already held.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 19;
                // Low byte first: speed 300 gives 44 here and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)DonutSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(DonutSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = DonutColor.Color.B;
                // Advances to the next row and wraps the ring, so 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
