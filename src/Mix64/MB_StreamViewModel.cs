
/*
 * Binds the stream effect's speed and direction, stored in
 * NavigationViewModel.Instance.mixButtom.stream, and encodes them into records in the active
 * connection's HID send buffer. OPEN runs PageThreadInit on first use, calls mre.Set, makes STREAM
 * the current MB_Mode and bumps newTaskID. CLOSE calls mre.Reset and clears IsEnabled. The setters
 * write straight into the shared stream settings, so any other reader of mixButtom sees a change
 * at once.
 */
namespace RenraDex.Keyboard.Mix64
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        private static MB_StreamViewModel _Instance;
        /// <summary>
        /// The one shared instance is built on the first read. MixButtomViewModel reaches it
        /// through this property to send CLOSE.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// The int is narrowed to ushort by an unchecked cast, so 70000 is stored as 4464.
        /// newTaskID is bumped only when the stored value differs from the incoming int.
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
        /// <summary>
        /// Reads and writes stream.dir, the stream effect's own direction. Unlike speed, every set
        /// queues a report, even for the same value.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID++;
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
            // The parse is case-insensitive, so "close" works. A null or unknown name throws
            // before the switch is reached.
            MB_StreamPageCmd cmdCase = (MB_StreamPageCmd)System.Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (cmdCase)
            {
                case MB_StreamPageCmd.OPEN:
                    // PageThreadInit is reached only while tPage is null. Later OPENs reuse what
                    // it set up.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // CLOSE keeps the stream settings and MB_Mode unchanged.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With no connection selected (conn_index -1), the call returns without touching the
            // buffer.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Byte 3 carries Dir unchanged. Bytes 4 and 5 hold StreamSpeed low byte first, so
                // speed 513 (0x0201) gives 0x01 and then 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed>>8);
                // Each call fills one row. The modulo keeps writeAddr inside the 512-row ring,
                // wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
