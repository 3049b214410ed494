
/*
 * Binds the wind effect's speed and direction, held in
 * NavigationViewModel.Instance.mixButtom.wind, and writes them as records into the send buffer of
 * the connection picked by conn_index. OPEN runs PageThreadInit on first use, calls mre.Set, makes
 * WIND the MB_Mode and bumps newTaskID. CLOSE calls mre.Reset and turns IsEnabled off. The setters
 * change the shared wind settings directly rather than a local copy.
 */
namespace RenraDex.Keyboard.Mix64
{
    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        private static MB_WindViewModel _Instance;
        /// <summary>
        /// The shared instance is built on demand at the first read. MixButtomViewModel uses it to
        /// send CLOSE when the wind sub-page is left.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Exposes wind.speed1 as an int. Values outside 0..65535 wrap through the unchecked ushort
        /// cast, for example -1 becomes 65535. Only a differing value bumps newTaskID.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Reads and writes wind.dir, the wind effect's own direction. Every set queues a report,
        /// changed or not.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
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
            // The parse ignores case. A parameter that is null, not a string, or not a
            // MB_WindPageCmd name throws here.
            MB_WindPageCmd cmdCase = (MB_WindPageCmd)System.Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (cmdCase)
            {
                case MB_WindPageCmd.OPEN:
                    // PageThreadInit is skipped once tPage is set, so only the first OPEN reaches
                    // it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    // Closing changes only mre and IsEnabled. The wind values and MB_Mode stay as
                    // they were.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no target connection, so the method writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Byte 3 holds Dir. Bytes 4 and 5 hold WindSpeed low byte first, so 258 (0x0102)
                // gives 0x02 and then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed>>8);
                // One row per call. After row 511 the modulo sends writeAddr back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
