/*
 * Keeps only a speed for the gradient mode, in NavigationViewModel's shared mixCircle.gradient,
 * and bumps newTaskID when it changes. OPEN, also issued on page load, sets the shared MC_Mode to
 * gradient, creates the page thread once and sets mre. CLOSE resets mre and leaves the thread for
 * reuse. Unlike the other effect pages, PageThread_Proc writes the mode byte from the current
 * shared MC_Mode rather than a fixed constant.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Command names are parsed case-insensitively from the PageCmd string, so renaming a member
    /// changes which strings are accepted.
    /// </summary>
    /// <summary>
    /// View model for the gradient effect page. It has a speed only, with no color, and the speed
    /// is stored in the shared mixCircle.gradient data.
    /// </summary>
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on the first read of Instance. Setting Instance replaces the object every later
        /// caller gets.
        /// </summary>
        private static MC_GradientViewModel instance;
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_GradientViewModel();
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The int is stored through a ushort cast, so 70000 becomes 4464 and -1 becomes 65535.
        /// Writing the same value again leaves newTaskID unchanged.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the OPEN command by passing its name through PageCmd.
            PageCmd.Execute(MC_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter, a null string or an unknown name throws. A numeric string
            // parses even when no member matches, and then reaches no case.
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)System.Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    // tPage is not cleared on CLOSE, so only the first OPEN creates the thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // MC_Mode is shared, so this overrides another page's mode. It is also the
                    // value column 3 later carries.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    // The stored speed is kept for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1 no row is written and writeAddr does not change.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 0 takes the head command and column 1 the master command. Column 2 and
                // columns from 6 on are not written and keep the row's earlier bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                // The mode comes from the shared MC_Mode. If another page changes it while this
                // thread runs, the record carries that page's mode together with the gradient
                // speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Little-endian split: 500 (0x01F4) gives 0xF4 in column 4 and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((GradientSpeed) >> 8);
                // The index moves after the row is complete and wraps at 512, so the 512th advance
                // returns it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
