/*
 * Edits the settings held on NavigationViewModel.Instance.mixButtom.wv and queues them for the
 * connected device. The speed, color and custom-color flag properties map onto those shared
 * fields, and each accepted change increments newTaskID. OPEN starts the page thread once with
 * PageThreadInit(30), calls mre.Set, selects the WV mix mode and then enables color edits; CLOSE
 * calls mre.Reset and disables them. PageThread_Proc fills one row of the active connection's send
 * buffer and wraps the write index at 512.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;
namespace RenraDex.Keyboard.M75F
{
    public class MB_WvViewModel : ViewModelBase
    {
        private static MB_WvViewModel instance = null;
        /// <summary>
        /// Created on first read; the setter can substitute another instance.
        /// </summary>
        public static MB_WvViewModel Instance { get { if (instance == null) { instance = new MB_WvViewModel(); } return instance; } set => instance = value; }
        public int WvSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wv.speed1; }
            // The ushort cast truncates, so 70000 is stored as 4464. The check compares the uncast
            // int.
            set { if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value) { NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value; newTaskID++; } }
        }
        /// <summary>
        /// A new brush is built from the stored channels on every read. Writes are ignored until
        /// OPEN enables the page, and an unchanged color does not increment newTaskID.
        /// </summary>
        public SolidColorBrush WvColor { get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b)); } set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R; NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G; NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B; newTaskID++; } } } }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB; }
            // Every assignment increments newTaskID, because there is no equality check. The byte
            // goes into column 8.
            set { NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value; newTaskID++; }
        }
        /// <summary>
        /// Loading the page sends the OPEN command string through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute("OPEN"); }//MB_WvPageCmd
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name throws, and a non-string parameter fails the
            // cast.
            MB_WvPageCmd cIdx = (MB_WvPageCmd)Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true);
            switch (cIdx)
            {
                case MB_WvPageCmd.OPEN:
                    {
                        // The thread is started only when tPage is null, so repeated OPENs share
                        // it.
                        if (tPage == null) { PageThreadInit(30); }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                        newTaskID++;
                        // Enabling last means color writes are accepted only after the mode and
                        // newTaskID are updated.
                        IsEnabled = true;
                    }
                    break;
                case MB_WvPageCmd.CLOSE:
                    {
                        // CLOSE keeps the thread, and a later OPEN only calls mre.Set on it again.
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
            // Nothing is queued and writeAddr stays put when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index == -1) { return; }
            // Columns 3, 6 and 7 are not written for this effect and keep the row's earlier bytes.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
            // Column 2 gets the literal 16 rather than mixButtom.mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 16;
            // Low byte first: speed 258 (0x0102) gives 0x02 in column 4 and 0x01 in column 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WvSpeed >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;
            // The index moves on after the row is complete and wraps from 511 back to 0 through
            // the modulo below.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
