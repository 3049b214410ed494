/*
 * Holds the BREATH lighting mode's speed, colour and custom-RGB flag and emits them as records on
 * the current HID connection's send buffer. No state is kept locally: each property reads and
 * writes NavigationViewModel.Instance.mixCircle.breath, and accepted changes increment newTaskID.
 * OPEN sets up the page thread if tPage is still null, then calls mre.Set, stores BREATH in
 * MC_Mode and enables the page. CLOSE calls mre.Reset and clears IsEnabled. Each PageThread_Proc
 * call fills one send-buffer row and moves writeAddr on.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_BreathViewModel : ViewModelBase
    {
        private static MC_BreathViewModel _instance;
        /// <summary>
        /// Lazy: the first read builds the instance, later reads reuse it, and the public setter
        /// can replace it, including with null to force a rebuild.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// The cast keeps the low 16 bits, so 65536 is stored as 0. A value equal to the stored one
        /// changes nothing and does not increment newTaskID.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            get
            {
                // A fresh, fully opaque brush is built from the stored bytes on every read;
                // editing it does not change the stored colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // The change test looks only at R, G and B, so an alpha-only change is dropped. A
                // null brush throws before any byte is written.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                // Always increments newTaskID, even if the flag already had this value.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN through PageCmd as a string, so it reaches the same switch as any other
            // page command.
            PageCmd.Execute(MC_BreathPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse is called with ignoreCase true, so "Close" matches CLOSE. Names that are
            // not members throw, and the string cast throws for other parameter types.
            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN:
                    // Guards against creating a second page thread when the page is opened again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    // Only mre and IsEnabled change; tPage and MC_Mode stay as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole write.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 hold the header and a fixed 0x0B, byte 3 the mode, 4–5 the speed,
                // 8 the flag and 9–11 the colour. Bytes 2, 6 and 7 are not set in this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BREATH;
                // Split low byte first: 258 (0x0102) gives 0x02 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // After row 511 the index wraps to 0, so it stays within 0..511 once in range.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
