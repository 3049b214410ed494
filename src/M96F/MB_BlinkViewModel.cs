/*
 * Backs a page that edits the blink settings held in NavigationViewModel.Instance.mixButtom.blink
 * and queues them to the device. The properties read and write those shared fields directly, with
 * no local copy, and changes bump newTaskID. OPEN starts the page thread once, signals mre, sets
 * MB_Mode and enables the page. CLOSE resets mre and disables the page, and from then on
 * BlinkColor drops new values. PageThread_Proc packs direction, speed, the custom-RGB flag and the
 * colour into one slot of the active connection's send ring.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MB_BlinkViewModel : ViewModelBase
    {
        private static MB_BlinkViewModel _instance;
        /// <summary>
        /// Created on the first read and shared afterwards; the setter can replace it.
        /// </summary>
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_BlinkViewModel();
                return _instance;
            }
            set { _instance = value; }
        }


        /// <summary>
        /// Kept as a UInt16 in the shared blink settings. The setter bumps newTaskID only when the
        /// value actually differs.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a fresh brush from the stored r, g and b.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.blink.r,
                    NavigationViewModel.Instance.mixButtom.blink.g,
                    NavigationViewModel.Instance.mixButtom.blink.b
                ));
            }
            set
            {
                // Colour changes are taken only while IsEnabled is true, between OPEN and CLOSE.
                // Otherwise the stored colour is kept as it is.
                if (IsEnabled)
                {
                    // newTaskID moves only when at least one channel differs, so setting the same
                    // colour twice bumps it once.
                    if ((NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R)
                        || (NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G)
                        || (NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }


        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }
            // Unlike BlinkSpeed, this setter bumps newTaskID even when the value is unchanged.
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }
            // Also bumps newTaskID on every write, whether or not the value changed.
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Sent through PageCmd so loading and an explicit "OPEN" share one path.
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
            // Case-insensitive parse; a name outside MB_BlinkPageCmd makes Enum.Parse throw.
            switch ((MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true))
            {
                case MB_BlinkPageCmd.OPEN:
                    {
                        // The page thread is built on the first OPEN only; later OPENs just signal
                        // mre.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // (byte)6 + 6 + 6 is int arithmetic and gives 18, the same value
                        // PageThread_Proc writes into byte 2.
                        NavigationViewModel.Instance.MB_Mode = (byte)6 + 6 + 6;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                // Disabling the page also stops BlinkColor from taking new values.
                case MB_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }


        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                // Evaluates to 18, matching the MB_Mode set in OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)((byte)6 + 6 + 6);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed goes out low byte first: a speed of 300 (0x012C) puts 44 in byte 4 and 1
                // in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // Bytes 6 and 7 are left untouched by this method. Bytes 8 to 11 carry the
                // custom-RGB flag, then R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Moves to the next of 512 slots, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
