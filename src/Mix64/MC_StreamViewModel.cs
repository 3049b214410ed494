/*
 * Edits the stream effect speed held in the shared mixCircle settings and queues it for the
 * connected device. StreamSpeed works directly on
 * NavigationViewModel.Instance.mixCircle.stream.speed1, so the value survives this view model
 * being replaced. OPEN starts the page thread once, sets mre, records the STREAM mode and enables
 * the page, and CLOSE resets mre and disables it. Each call to PageThread_Proc appends one row to
 * the device send buffer and advances its circular write position.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created singleton behind Instance.
        /// </summary>
        static MC_StreamViewModel _Instance;
        public static MC_StreamViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MC_StreamViewModel(); return _Instance; }
            set { _Instance = value; }
        }


        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            // The speed is stored as 16 bits, and newTaskID is bumped only when the new value
            // differs from the stored speed.
            set { if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value) { NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value; newTaskID++; } }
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
            // The case-insensitive parse accepts "open" or "OPEN". A parameter that is not a
            // string makes the cast throw, and an unknown name makes Enum.Parse throw.
            MC_StreamPageCmd cmd = (MC_StreamPageCmd)System.Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // The page thread is created only while tPage is null, so a second OPEN just
                    // sets mre again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // MC_Mode is shared, so the page that ran OPEN last determines the value left
                    // there.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // This page writes 5 in column 3. Columns 0 and 1 repeat the values the other
                // mixCircle pages write.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // The speed is split low byte first. A speed of 1000 (0x03E8) writes 232 to column
                // 4 and 3 to column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // After 511, the increment gives 512 and the modulo brings the position back to
                // row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
