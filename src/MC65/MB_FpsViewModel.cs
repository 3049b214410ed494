/*
 * Edits the effect settings kept in NavigationViewModel.Instance.mixButtom.fps and queues them for
 * the connected device. The properties read and write those shared fields directly, and they bump
 * newTaskID when a stored value changes. Opening through PageCmd sets up the base page thread
 * once, calls mre.Set, records the mode in MB_Mode and sets IsEnabled. Closing calls mre.Reset and
 * clears IsEnabled. PageThread_Proc copies the current properties into one row of the connection's
 * send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_FpsViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// The instance is built on the first read of Instance. The setter can replace it, and
        /// setting it to null makes the next read build a fresh one.
        /// </summary>
        static MB_FpsViewModel instance = null;
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_FpsViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The cast to ushort wraps values outside 0 to 65535, so 70000 is stored as 4464.
        /// newTaskID is bumped only when the value differs from the stored one.
        /// </summary>
        public int FpsSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the shared r, g and b bytes.
        /// </summary>
        public SolidColorBrush FpsColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b)); }
            set
            {
                // Color writes are dropped while the page is closed. Otherwise a change in any
                // channel stores all three channels and bumps newTaskID.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R || NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G || NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike speed and color, this setter bumps newTaskID even when the same value is written
        /// again.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(MB_FpsPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_FpsPageCmd member, in any letter case. A
            // non-string throws InvalidCastException, null throws ArgumentNullException and an
            // unknown name throws ArgumentException.
            switch ((MB_FpsPageCmd)(Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true)))
            {
                case MB_FpsPageCmd.OPEN:
                    {
                        // The page thread is set up only on the first open; later opens reuse it.
                        if (base.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_FpsPageCmd.CLOSE:
                    {
                        // Closing keeps the thread and MB_Mode as they are, and clearing IsEnabled
                        // makes FpsColor ignore writes.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Nothing is queued while conn_index is -1. Otherwise the row at writeAddr is filled, with
        /// columns 0 to 2 holding the command, mb and fixed mode values.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;// CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;// mb
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;// mode
                // Speed is written low byte first, so 300 puts 44 in column 4 and 1 in column 5.
                // Columns 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);
                // Column 8 takes the IsCustomRGB flag and columns 9 to 11 take the color; each
                // read of FpsColor builds its own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;

                // writeAddr then moves to the next row and wraps at 512, so from 511 it goes to 0
                // and rows are reused in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
