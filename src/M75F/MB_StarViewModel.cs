/*
 * Edits the star lighting settings held on NavigationViewModel.Instance.mixButtom.star and queues
 * them for the connected device. The speed, count and color properties read and write those shared
 * fields directly, and each accepted change increments newTaskID. OPEN starts the page thread once
 * with PageThreadInit(30), calls mre.Set, selects the STAR mix mode and then enables color edits;
 * CLOSE calls mre.Reset and disables them. PageThread_Proc packs the current values into one row
 * of the active connection's send buffer and advances that buffer's write index around 512 rows.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;
namespace RenraDex.Keyboard.M75F
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel instance = null;
        /// <summary>
        /// Created on first read; the public setter lets another object replace the shared
        /// instance.
        /// </summary>
        public static MB_StarViewModel Instance { get { if (instance == null) { instance = new MB_StarViewModel(); } return instance; } set => instance = value; }
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            // The stored field is a ushort, so the cast truncates: 70000 is stored as 4464 and -1
            // as 65535. The comparison is made against the uncast int, so an out-of-range value
            // that truncates to the stored one still increments newTaskID.
            set { if (NavigationViewModel.Instance.mixButtom.star.speed1 != value) { NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value; newTaskID++; } }
        }
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            // Same truncating store and change check as StarSpeed, applied to the speed2 field.
            set { if (NavigationViewModel.Instance.mixButtom.star.speed2 != value) { NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value; newTaskID++; } }
        }
        /// <summary>
        /// The getter builds a new brush from the stored r, g and b on each read. The setter
        /// ignores writes until OPEN has set IsEnabled, and increments newTaskID only when at least
        /// one channel differs.
        /// </summary>
        public SolidColorBrush StarColor { get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b)); } set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R || NavigationViewModel.Instance.mixButtom.star.g != value.Color.G || NavigationViewModel.Instance.mixButtom.star.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.star.r = value.Color.R; NavigationViewModel.Instance.mixButtom.star.g = value.Color.G; NavigationViewModel.Instance.mixButtom.star.b = value.Color.B; newTaskID++; } } } }
        /// <summary>
        /// Loading the page issues the OPEN command string through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute("OPEN"); }//MB_StarPageCmd
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" selects OPEN as well. A string matching no member
            // makes Enum.Parse throw, and a non-string parameter fails the cast.
            MB_StarPageCmd cIdx = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cIdx)
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // Checking tPage first means repeated OPENs reuse one page thread instead
                        // of starting another each time.
                        if (tPage == null) { PageThreadInit(30); }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        // IsEnabled is set last, so color writes are accepted only after the mode
                        // and newTaskID are updated.
                        IsEnabled = true;
                    }
                    break;
                case MB_StarPageCmd.CLOSE:
                    {
                        // CLOSE keeps tPage, so a later OPEN skips PageThreadInit and only calls
                        // mre.Set again.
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
            // When conn_index is -1, nothing is written and writeAddr is left unchanged.
            if (NavigationViewModel.Instance.conn_index == -1) { return; }
            // Each byte below goes into the row at the current writeAddr. Columns 3 and 8 are not
            // written here, so they keep whatever that row already held.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
            // Sixteen-bit values are split low byte first: speed 300 (0x012C) puts 0x2C in column
            // 4 and 0x01 in column 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
            // The count uses the same split in columns 6 and 7: 513 (0x0201) gives 0x01 and then
            // 0x02.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
            // Columns 9, 10 and 11 carry red, green and blue in that order.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
            // The index moves on only after the whole row is filled. From 511 it becomes 512, and
            // the modulo below wraps it to 0, so the 512 rows are reused as a ring.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
