
/*
 * Mirrors the star effect's two 16-bit settings, kept in
 * NavigationViewModel.Instance.mixButtom.star, as bindable int properties and packs them into
 * records in the HID send buffer of the selected connection. OPEN calls PageThreadInit on first
 * use, calls mre.Set, selects STAR as MB_Mode and bumps newTaskID. CLOSE calls mre.Reset and
 * disables the page. Each PageThread_Proc call fills one row of a 512-row ring.
 */
namespace RenraDex.Keyboard.Mix64
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        private static MB_StarViewModel _Instance;
        /// <summary>
        /// The instance is created on the first read, with no locking. The setter can swap in
        /// another object, and later reads then return that object.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Exposes star.speed1 as an int. The setter narrows with a ushort cast, which in the
        /// default unchecked context keeps the low 16 bits, so 65536 is stored as 0. newTaskID only
        /// moves when the value differs.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Works like StarSpeed but over star.speed2, and goes out as bytes 6 and 7 of each record.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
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
            // The parse ignores case, so "open" matches OPEN. A null name makes Enum.Parse throw,
            // a non-string parameter fails at the cast, and an unknown name throws
            // ArgumentException.
            MB_StarPageCmd cmdCase = (MB_StarPageCmd)System.Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cmdCase)
            {
                case MB_StarPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is still null, so an OPEN after CLOSE
                    // just calls mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // CLOSE leaves MB_Mode and the star values as they are. Only mre and IsEnabled
                // change.
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Values go out low byte first. StarSpeed 300 (0x012C) gives byte 4 = 0x2C and
                // byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed>>8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt>>8);
                // Advancing and then wrapping keeps writeAddr in 0..511. From 511 it becomes 512
                // and then 0, so the next record overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
