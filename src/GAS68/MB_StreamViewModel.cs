/*
 * Keeps one speed value for the STREAM value of MB_MODE_CMD and turns it into rows of a device
 * send buffer. The value sits in the shared NavigationViewModel.Instance.mixButtom.stream state,
 * and changing it increments newTaskID. OPEN creates the inherited page thread once, unblocks it
 * and selects STREAM in MB_Mode, and CLOSE blocks it again. PageThread_Proc queues one row with
 * the mode and the speed, as two bytes, into the ring buffer of the connection at conn_index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter can replace the instance.
        /// </summary>
        static public MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// Written to stream.speed1 as a ushort, so the int loses its upper bits: 70000 is stored
        /// as 4464, and -1 as 65535. The check compares with the raw int, so such values are
        /// treated as changed every time. No property change is raised.
        /// </summary>
        public int StreamSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
        }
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
            // Case is ignored; an unknown name throws, and a non-string parameter fails the cast.
            switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true))
            {
                case MB_StreamPageCmd.OPEN:
                    // The first OPEN creates the thread; later ones only unblock it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();                  /* 允许该页面的thread开始工作 */
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // The thread is kept, blocked, for the next OPEN.
                    mre.Reset();                /* 禁止该页面的thread开始工作 */
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Skips queuing while conn_index is -1, meaning no connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // The mode byte is read from mixButtom.mode rather than from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 500 (0x01F4) gives byte 3 = 0xF4 and byte 4 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // Moves to the next row, wrapped to 0..511 so the ring of 512 rows is reused.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
