/*
 * Exposes the star speed kept in NavigationViewModel.Instance.mixCircle.star as a bindable
 * property. PageCmd OPEN creates the page thread once, sets mre, selects STAR as the current
 * MC_Mode and increments newTaskID. PageThread_Proc queues the speed as one row in the selected
 * device's circular send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_StarViewModel : ViewModelBase
    {
        private static MC_StarViewModel _instance;
        /// <summary>
        /// Lazily created shared instance. A set replaces it, and null forces a fresh one on the
        /// next read.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StarViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The setter truncates to 16 bits (70000 is stored as 4464) and increments newTaskID only
        /// when the value changes.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page routes through the same OPEN handling as an explicit command.
            PageCmd.Execute(Convert.ToString((int)MC_StarPageCmd.OPEN));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MC_StarPageCmd cmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StarPageCmd.OPEN:
                    // Creates the page thread once; reopening reuses it and only sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Close resets mre and disables the page, keeping the thread and stored speed.
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is written when no device is selected (index -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Column 3 is a fixed constant for this page, not read from MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Convert.ToByte((6));
                // Little-endian split: 500 (0x01F4) writes 244 at column 4 and 1 at column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Wraps the write row at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
