/*
 * Backs the roll lighting page. A lazily created shared instance exposes speed and direction
 * fields kept in NavigationViewModel.Instance.mixButtom.roll. PageCmd_Execute("OPEN") creates the
 * page thread once via PageThreadInit(30), sets mre, stores ROLL in MB_Mode, bumps newTaskID and
 * enables the page. PageThread_Proc then packs mode, direction and speed into the current row of
 * the connection's 512-row send ring and advances the row. Speed bumps newTaskID only on a change,
 * while direction bumps it on every write.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// Page view model for the roll effect: speed and direction in mixButtom.roll.
    /// </summary>
    public class MB_RollViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first Instance get. The setter can replace or clear it.
        /// </summary>
        private static MB_RollViewModel MB_RollVM;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (MB_RollVM == null)
                {
                    MB_RollVM = new MB_RollViewModel();
                }
                return MB_RollVM;
            }
            set { MB_RollVM = value; }
        }

        public int RollSpeed
        {
            set
            {
                // The comparison is made against the int value, but storage is UInt16. A value
                // such as 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }

            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
        }

        /// <summary>
        /// 渐变方向
        /// </summary>
        public byte Dir
        {
            // Reads and writes the roll's own dir field. Always bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page issues OPEN.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed ignoring case. Any non-string parameter throws on the
            // cast.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null. CLOSE does not clear it, so
                    // later OPENs just set mre.
                    if (tPage == null)
                        this.PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.ROLL;
                    newTaskID = newTaskID + 1;
                    this.IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // CLOSE resets mre and clears IsEnabled. Speed, direction and the thread
                    // object stay as they are.
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0/*包传输方式*/] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1/*设备号*/] = 0x05;

                // The mode byte comes from mixButtom.mode rather than the MB_Mode value stored on
                // OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2/*灯光模式*/] = NavigationViewModel.Instance.mixButtom.mode;

                // Direction byte is the roll direction from Dir.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3/*方向*/] = Dir;
                // Speed is split little-endian: 0x0105 gives 0x05 at offset 4 and 0x01 at offset
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4/*速度*/] = (byte)(RollSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);

                // Advancing and taking the remainder by 512 wraps the write position, so row 511
                // is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
