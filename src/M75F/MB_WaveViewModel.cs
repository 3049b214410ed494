/*
 * Edits the wave lighting settings held on NavigationViewModel.Instance.mixButtom.wave and queues
 * them for the connected device. The speed, color and custom-color flag properties map onto those
 * shared fields, and each accepted change increments newTaskID. OPEN starts the page thread once
 * with PageThreadInit(30), calls mre.Set, selects the WAVE mix mode and then enables color edits;
 * CLOSE calls mre.Reset and disables them. PageThread_Proc fills one row of the active
 * connection's send buffer and wraps its write index at 512.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;
namespace RenraDex.Keyboard.M75F
{
    public class MB_WaveViewModel : ViewModelBase
    {
        private static MB_WaveViewModel instance = null;
        /// <summary>
        /// Created on first read; the setter allows the shared instance to be swapped.
        /// </summary>
        public static MB_WaveViewModel Instance { get { if (instance == null) { instance = new MB_WaveViewModel(); } return instance; } set => instance = value; }
        public int WaveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.speed1; }
            // The cast to ushort truncates, so 70000 is stored as 4464. The inequality is tested
            // against the uncast int.
            set { if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value) { NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value; newTaskID++; } }
        }
        /// <summary>
        /// A new brush is built from r, g and b on each read. Writes are ignored before OPEN
        /// enables the page, and newTaskID increments only when a channel actually changes.
        /// </summary>
        public SolidColorBrush WaveColor { get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b)); } set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R; NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G; NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B; newTaskID++; } } } }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB; }
            // There is no equality check here, so every assignment increments newTaskID, even one
            // that repeats the current value.
            set { NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value; newTaskID++; }
        }

        /// <summary>
        /// Loading the page sends the OPEN command string through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute("OPEN"); }//MB_WavePageCmd
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing. A name that matches no member throws, and a non-string
            // parameter fails the cast.
            MB_WavePageCmd cIdx = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (cIdx)
            {
                case MB_WavePageCmd.OPEN:
                    {
                        // The page thread is created only while tPage is null, so later OPENs
                        // reuse it.
                        if (tPage == null) { PageThreadInit(30); }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                        newTaskID++;
                        // IsEnabled is set last, so the color setter accepts writes only after the
                        // mode and newTaskID are updated.
                        IsEnabled = true;
                    }
                    break;
                case MB_WavePageCmd.CLOSE:
                    {
                        // The thread is kept after CLOSE, and the next OPEN only calls mre.Set
                        // again.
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
            // Returns at once when conn_index is -1, leaving writeAddr where it was.
            if (NavigationViewModel.Instance.conn_index == -1) { return; }
            // Columns 3, 6 and 7 of this row are not written, so they keep their previous
            // contents.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
            // Column 2 gets the literal 10 here instead of mixButtom.mode, so the byte written
            // does not follow that field.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
            // Low byte first: speed 256 (0x0100) writes 0x00 to column 4 and 0x01 to column 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
            // Moving the index after the row is complete means a wrap from 511 back to 0 happens
            // only between whole rows.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
