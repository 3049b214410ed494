/*
 * Edits the wind lighting settings held on NavigationViewModel.Instance.mixButtom.wind and queues
 * them for the connected device. The speed, direction and color properties map onto those shared
 * fields, and each accepted change increments newTaskID. OPEN starts the page thread once with
 * PageThreadInit(30), calls mre.Set, selects the WIND mix mode and then enables color edits; CLOSE
 * calls mre.Reset and disables them. PageThread_Proc writes one row into the active connection's
 * send buffer and advances the write index around 512 rows.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;
namespace RenraDex.Keyboard.M75F
{
    public class MB_WindViewModel : ViewModelBase
    {
        private static MB_WindViewModel instance = null;
        /// <summary>
        /// Created on first read; the public setter can replace the shared instance.
        /// </summary>
        public static MB_WindViewModel Instance { get { if (instance == null) { instance = new MB_WindViewModel(); } return instance; } set => instance = value; }
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            // Stored as a ushort, so out-of-range values wrap: 65537 becomes 1 and -2 becomes
            // 65534. The change test uses the uncast int.
            set { if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value) { NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value; newTaskID++; } }
        }
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.dir; }
            // There is no comparison, so assigning the current direction still increments
            // newTaskID.
            set { NavigationViewModel.Instance.mixButtom.wind.dir = value; newTaskID++; }
        }
        /// <summary>
        /// Each read returns a new brush built from the stored channels. Writes before OPEN are
        /// dropped, and a write matching all three channels leaves newTaskID unchanged.
        /// </summary>
        public SolidColorBrush WindColor { get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b)); } set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R; NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G; NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B; newTaskID++; } } } }
        /// <summary>
        /// Loading the page sends the OPEN command string through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute("OPEN"); }//MB_WindPageCmd
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name throws, and the string cast fails for any
            // other parameter type.
            MB_WindPageCmd cIdx = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (cIdx)
            {
                case MB_WindPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the thread; after that, tPage is already
                        // set.
                        if (tPage == null) { PageThreadInit(30); }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                        newTaskID++;
                        // IsEnabled is set last, so the color setter works only once the mode
                        // switch and newTaskID increment are done.
                        IsEnabled = true;
                    }
                    break;
                case MB_WindPageCmd.CLOSE:
                    {
                        // CLOSE keeps the thread object, so reopening needs only mre.Set.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means nothing is queued and writeAddr is left unchanged.
            if (NavigationViewModel.Instance.conn_index == -1) { return; }
            // Columns 6, 7 and 8 are not written for wind, so they keep whatever the row held
            // before.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
            // Column 3 carries the Dir byte as stored.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
            // The speed is split low byte first: 520 (0x0208) gives 0x08 in column 4 and 0x02 in
            // column 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
            // The index advances once per row, and the modulo below turns 512 back into 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
