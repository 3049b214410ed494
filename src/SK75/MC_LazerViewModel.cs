/*
 * Exposes the lazer settings held in NavigationViewModel.Instance.mixCircle.lazer as bindable
 * speed, colour and custom-RGB properties, and encodes them into one row of the connected device's
 * send buffer. Each setter writes straight into that shared structure, so any other reader of
 * mixCircle sees the change at once, and each change increments newTaskID. Opening the page
 * creates the page thread once, sets mre and makes LAZER the current MC_Mode. PageThread_Proc
 * packs the current values into the row at writeAddr and advances writeAddr through a 512-row
 * ring.
 */
using System;
using System.Windows.Media;

using RenraDex.Keyboard.SK75;
using Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class MC_LazerViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance; the public setter lets other code replace it, and the
        /// next get returns whatever was assigned.
        /// </summary>
        static MC_LazerViewModel instance;
        public static MC_LazerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_LazerViewModel();
                }
                return MC_LazerViewModel.instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Stored as a ushort, so the setter's cast wraps values outside 0 to 65535, e.g. 65536 is
        /// stored as 0; the inequality check runs on the uncast int value.
        /// </summary>
        public int LazerSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.lazer.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush LazerColor
        {
            // A new opaque brush is built from the stored bytes on every get, so PageThread_Proc
            // builds three separate brushes for one row.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r, NavigationViewModel.Instance.mixCircle.lazer.g, NavigationViewModel.Instance.mixCircle.lazer.b)); }
            set {
                // Only R, G and B are compared and stored, and alpha is ignored; when all three
                // match, neither the stored bytes nor newTaskID change.
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB; }
            // Increments newTaskID even when the assigned byte equals the stored one.
            set
            {
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Lowercase "open" still matches OPEN because PageCmd_Execute parses with ignoreCase
            // set to true.
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws for a name that is not an MC_LazerPageCmd member, and the string
            // cast throws for a non-string parameter; the default branch only takes parsed members
            // other than OPEN and CLOSE.
            switch ((MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true))
            {
                case MC_LazerPageCmd.OPEN:
                    {
                        // The page thread is created only on the first open; CLOSE leaves tPage in
                        // place, so later opens only set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_LazerPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is queued and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: columns 0 and 1 hold fixed bytes, column 3 holds 12, which differs
                // per mode page (7, 6, 5 and 10 in the others), columns 4 and 5 hold speed low
                // then high byte, column 8 the custom-RGB flag and columns 9 to 11 the colour.
                // Speed 300 (0x012C) gives 44 in column 4 and 1 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 12;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LazerSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;
                // Moves to the next row and wraps at 512, so writeAddr 511 becomes 0 and the rows
                // are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
