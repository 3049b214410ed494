/*
 * Keeps the speed, colour and custom-colour flag of one mix-circle effect in
 * NavigationViewModel.Instance.mixCircle.blink and sends them as a row in the connected device's
 * send buffer. OPEN starts the page thread once, sets MC_Mode to BLINK and bumps newTaskID. CLOSE
 * resets mre and disables the page. The property setters bump newTaskID when a value changes.
 * PageThread_Proc reads back through the same properties, so each packet uses the values in the
 * shared state at the time it is written.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_BlinkViewModel : ViewModelBase
    {

        /// <summary>
        /// Built on the first read of Instance. The setter can replace the instance or clear it,
        /// and a cleared instance is rebuilt on the next read.
        /// </summary>
        private static MC_BlinkViewModel _Instance;
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_BlinkViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored as UInt16 in blink.speed1, so out-of-range ints are truncated; for example, -1
        /// becomes 65535. newTaskID is bumped only when the incoming value differs from the stored
        /// one.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get returns a new opaque brush built with FromRgb. The set compares only R, G and
        /// B, so an alpha-only change is dropped and does not bump newTaskID.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// This setter bumps newTaskID on every assignment, even when the value is the same,
        /// whereas the other setters here check first.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Showing the view runs OPEN, so sending starts as soon as the page loads.
        /// </summary>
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
            // Parsing ignores case. Any string that is not an MC_BlinkPageCmd name, or a parameter
            // that is not a string, throws.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // Only the first OPEN creates the thread, while tPage is null. Later OPENs and
                    // CLOSEs only call Set and Reset on mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    // OPEN bumps newTaskID even when nothing else changed, so switching to blink
                    // counts as a change.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 there is no selected entry in fastConnList, so nothing is
            // written and writeAddr stays as it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are the same as in the other mix-circle pages shown. Byte 2 is 9
                // here and is the value that differs between them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 9;
                // The speed is split little-endian. A speed of 258 (0x0102) writes 2 in byte 3 and
                // 1 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((BlinkSpeed) >> 8);
                // Bytes 5 and 6 are left as they already are in this row. Byte 7 carries the flag,
                // and bytes 8 to 10 carry R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.B;


                // Moves to the next of 512 rows, so row 511 wraps round to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
