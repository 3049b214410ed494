/*
 * Edits the speed kept in NavigationViewModel.Instance.mixButtom.gradient and queues it for the
 * connected device. GradientSpeed reads and writes that shared field and bumps newTaskID when it
 * changes. Opening through PageCmd sets up the base page thread once, calls mre.Set, sets MB_Mode
 * to the gradient value and sets IsEnabled. Closing calls mre.Reset and clears IsEnabled. Each
 * PageThread_Proc call writes one row of the connection's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.MC65
{
    public class MB_GradientViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// The instance is built on the first read of Instance, and the setter can replace it.
        /// </summary>
        static MB_GradientViewModel instance = null;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Values outside 0 to 65535 wrap in the ushort cast, and newTaskID moves only on a real
        /// change.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }       

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name must be a string, matched in any letter case. A name outside
            // MB_GradientPageCmd throws ArgumentException.
            switch ((MB_GradientPageCmd)(Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true)))
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        if (base.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_GradientPageCmd.CLOSE:
                    {
                        // Closing leaves the page thread and MB_Mode untouched.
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
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;// CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;// mb
                // The effects that send a fixed number in column 2 differ from this one: here
                // column 2 takes whatever mixButtom.mode currently holds.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;// mode
                // Speed is written low byte first, so 1000 puts 232 in column 4 and 3 in column 5.
                // No color columns are written for this effect.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // The row index wraps at 512, so rows of the send buffer are reused in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
