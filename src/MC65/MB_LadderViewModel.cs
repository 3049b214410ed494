/*
 * Edits the effect settings kept in NavigationViewModel.Instance.mixButtom.ladder and queues them
 * for the connected device. Speed, color, the custom-color flag and Dir all read and write those
 * shared fields, and each stored change bumps newTaskID. Opening through PageCmd creates the base
 * page thread once, calls mre.Set, sets MB_Mode to the ladder value and enables color edits.
 * Closing resets mre and disables them. PageThread_Proc writes one send-buffer row per call from
 * the current values; Dir is the only one of these effects that fills column 3.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_LadderViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// The instance is created on the first read of Instance, and the setter allows it to be
        /// replaced.
        /// </summary>
        static MB_LadderViewModel instance = null;
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LadderViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The ushort cast wraps out-of-range input, so 65536 is stored as 0. newTaskID changes
        /// only when the int differs from the stored value.
        /// </summary>
        public int LadderSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every read creates a new opaque brush from the shared r, g and b fields.
        /// </summary>
        public SolidColorBrush LadderColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b)); }
            set
            {
                // Writes are dropped while the page is closed. An open page stores the three
                // channels only when one of them differs.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// newTaskID is bumped on every write, whether or not the value changed.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Like IsCustomRGB, Dir is stored without a change check, so each write bumps newTaskID.
        /// Its byte goes to column 3 of the row.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(MB_LadderPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Only a string naming a MB_LadderPageCmd member, in any letter case, is accepted. A
            // non-string parameter or an unknown name throws.
            switch ((MB_LadderPageCmd)(Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true)))
            {
                case MB_LadderPageCmd.OPEN:
                    {
                        // The thread is made only when tPage is still null, so repeated opens
                        // share one thread.
                        if (base.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_LadderPageCmd.CLOSE:
                    {
                        // Closing leaves the thread and MB_Mode unchanged and stops LadderColor
                        // from taking writes.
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

        public override void PageThread_Proc()
        {
            // No row is written while conn_index is -1. Columns 0 to 2 receive the command, mb and
            // fixed mode values.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;// CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;// mb
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;// mode
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed is written low byte first, so 770 gives 2 in column 4 and 3 in column 5.
                // Columns 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);
                // Column 8 takes the flag and columns 9 to 11 the color. Each LadderColor read
                // constructs its own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;

                // The row pointer advances and wraps at 512, so after row 511 the next write goes
                // to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
