/*
 * Edits the effect settings kept in NavigationViewModel.Instance.mixButtom.helix and queues them
 * for the connected device. Speed, color and the custom-color flag are read from and written to
 * those shared fields, with no copy held here, and a stored change bumps newTaskID. Opening
 * through PageCmd creates the base page thread if it is missing, calls mre.Set, sets MB_Mode to
 * the helix value and enables color edits. Closing resets mre and disables color edits.
 * PageThread_Proc turns the current values into one send-buffer row.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_HelixViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// The instance is created lazily on the first read, and other code may swap it through the
        /// setter.
        /// </summary>
        static MB_HelixViewModel instance = null;
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_HelixViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The stored field is a ushort, so writing -1 stores 65535. A write equal to the stored
        /// value leaves newTaskID alone.
        /// </summary>
        public int HelixSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.helix.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a fresh opaque brush from the shared bytes on every read.
        /// </summary>
        public SolidColorBrush HelixColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b)); }
            set
            {
                // While IsEnabled is false the new color is discarded. When it is true, the
                // channels are stored only if at least one of them differs.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R || NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G || NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// This setter bumps newTaskID on every write, even when the value is the same.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(MB_HelixPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores letter case. The parameter must be a string, and a name outside
            // MB_HelixPageCmd makes Enum.Parse throw.
            switch ((MB_HelixPageCmd)(Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true)))
            {
                case MB_HelixPageCmd.OPEN:
                    {
                        // A thread already created by an earlier open is kept; only mre is set
                        // again.
                        if (base.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                // Closing does not stop the thread or change MB_Mode; it only resets mre and
                // blocks color writes.
                case MB_HelixPageCmd.CLOSE:
                    {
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
        /// Returns at once when conn_index is -1. Otherwise it fills the row at writeAddr of the
        /// selected connection, with columns 0 to 2 holding the command, mb and fixed mode values.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;// CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;// mb
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 23;// mode
                // Speed is written low byte first, so 500 becomes 244 in column 4 and 1 in column
                // 5. Columns 3, 6 and 7 are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HelixSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8);
                // Column 8 holds the flag and columns 9 to 11 the color; each HelixColor read
                // builds a separate brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HelixColor.Color.B;

                // Advancing writeAddr and taking it modulo 512 keeps it in 0 to 511, so 511 moves
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
