/*
 * Exposes the timer speed, colour and custom-RGB flag held in
 * NavigationViewModel.Instance.mixCircle.timer as bindable properties, and encodes them into one
 * row of the connected device's send buffer. Every setter writes straight into the shared
 * mixCircle structure and increments newTaskID. Opening the page creates the page thread once,
 * sets mre and selects TIMER as MC_Mode. PageThread_Proc fills the row at writeAddr with speed,
 * flag and colour, then steps writeAddr around a 512-row ring.
 */
using System;
using System.Windows.Media;

using RenraDex.Keyboard.SK75;
using Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class MC_TimerViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance; the public setter lets other code swap it.
        /// </summary>
        static MC_TimerViewModel instance;
        public static MC_TimerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_TimerViewModel();
                }
                return MC_TimerViewModel.instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Backed by a ushort, so the setter's cast wraps values outside 0 to 65535, e.g. -1 is
        /// stored as 65535. newTaskID moves only when the int differs from the stored value.
        /// </summary>
        public int TimerSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.timer.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush TimerColor
        {
            // Each get builds a fresh opaque brush from the stored bytes, so the three colour
            // reads in PageThread_Proc create three brushes.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r, NavigationViewModel.Instance.mixCircle.timer.g, NavigationViewModel.Instance.mixCircle.timer.b)); }
            set
            {
                // Only R, G and B are compared and stored, and alpha is dropped; an equal colour
                // leaves newTaskID unchanged.
                if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R ||
                     NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G ||
                     NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.timer.isCustomRGB; }
            set
            {
                // Unlike the speed and colour setters, this one increments newTaskID even when the
                // assigned byte equals the stored one.
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Lowercase "open" matches OPEN because the parse ignores case.
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws for a name that is not an MC_TimerPageCmd member, and the cast
            // throws for a non-string parameter; default only takes other parsed members.
            switch ((MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true))
            {
                case MC_TimerPageCmd.OPEN:
                    {
                        // The thread is created only when tPage is still null. CLOSE does not
                        // clear it, so later opens only set mre and reselect TIMER.
                        if(tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.TIMER;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_TimerPageCmd.CLOSE:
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
            // With conn_index -1, no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 3 holds 10 for this page. Columns 4 and 5 take speed low then high byte,
                // column 8 the flag and columns 9 to 11 the colour. For speed 258 (0x0102), column
                // 4 gets 2 and column 5 gets 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TimerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TimerSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;
                // Steps to the next row; the modulo turns 512 back into 0, so rows are overwritten
                // in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
