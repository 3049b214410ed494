/*
 * Edits the stream lighting settings held on NavigationViewModel.Instance.mixButtom.stream and
 * queues them for the connected device. The speed, direction, custom-color flag and color
 * properties map onto those shared fields, and each accepted change increments newTaskID. OPEN
 * starts the page thread once with PageThreadInit(30), calls mre.Set, selects the STREAM mix mode
 * and then enables color edits; CLOSE calls mre.Reset and disables them. PageThread_Proc writes
 * the current values into one row of the active connection's send buffer and then advances its
 * write index around 512 rows.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;
namespace RenraDex.Keyboard.M75F
{
    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel instance = null;
        /// <summary>
        /// Created on first read; the public setter allows the shared instance to be replaced.
        /// </summary>
        public static MB_StreamViewModel Instance { get { if (instance == null) { instance = new MB_StreamViewModel(); } return instance; } set => instance = value; }
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            // Stored as a ushort, so 65536 becomes 0 and -1 becomes 65535. The check runs before
            // the cast, so only the uncast int is compared.
            set { if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value) { NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value; newTaskID++; } }
        }
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.dir; }
            // Unlike the speed setter, this one does not compare first, so assigning the same
            // direction still increments newTaskID.
            set { NavigationViewModel.Instance.mixButtom.stream.dir = value; newTaskID++; }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB; }
            // This setter also increments newTaskID on every assignment. The byte is sent
            // unchanged in column 8 of each row.
            set { NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value; newTaskID++; }
        }
        /// <summary>
        /// Each read builds a new brush from the stored channels. Writes are ignored until OPEN
        /// sets IsEnabled, and setting an identical color changes nothing and leaves newTaskID
        /// alone.
        /// </summary>
        public SolidColorBrush StreamColor { get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b)); } set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R; NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G; NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B; newTaskID++; } } } }
        /// <summary>
        /// Loading the page sends the OPEN command string through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute("OPEN"); }//MB_StreamPageCmd
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // The match ignores case. An unknown name makes Enum.Parse throw, and a non-string
            // parameter fails the cast.
            MB_StreamPageCmd cIdx = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (cIdx)
            {
                case MB_StreamPageCmd.OPEN:
                    {
                        // The tPage check keeps a second OPEN from starting another page thread.
                        if (tPage == null) { PageThreadInit(30); }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                        newTaskID++;
                        // Enabling comes after the mode switch and newTaskID increment, so the
                        // color setter rejects writes until then.
                        IsEnabled = true;
                    }
                    break;
                case MB_StreamPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage in place, so reopening only calls mre.Set and does
                        // not create a thread again.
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
            // With no connection index (-1), the method returns before touching the buffer or
            // writeAddr.
            if (NavigationViewModel.Instance.conn_index == -1) { return; }
            // This row gets columns 0 to 5 and 8 to 11. Columns 6 and 7 are not written and keep
            // the row's earlier contents.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
            // Column 3 carries the Dir byte unchanged.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
            // These writes are not in column order. Each one lands at its own fixed index, so
            // reordering the lines leaves the row the same.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            // The speed is split low byte first: 1000 (0x03E8) puts 0xE8 in column 4 and 0x03 in
            // column 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
            // The index advances once per finished row and wraps from 511 back to 0 through the
            // modulo that follows.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
