/*
 * Keeps one speed value for the stream mode and turns it into device records. The speed setter
 * writes to NavigationViewModel's shared mixCircle.apmStream and bumps newTaskID. The OPEN command
 * selects the stream mode in the shared MC_Mode and creates or resumes the page thread.
 * PageThread_Proc writes one row into the active connection's HID send ring. Page load goes
 * through the same OPEN path as an explicit command. CLOSE only resets mre, so the thread created
 * on the first OPEN is reused by every later one.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Command names are matched to the PageCmd string parameter by Enum.Parse, ignoring case, so
    /// renaming a member changes which strings are accepted.
    /// </summary>
    /// <summary>
    /// View model for the stream effect page. It keeps no settings of its own: every property reads
    /// and writes the shared mixCircle.apmStream data on NavigationViewModel.
    /// </summary>
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance. The public setter can swap in another
        /// object, and every later read of Instance then returns that replacement.
        /// </summary>
        private static MC_ApmStreamViewModel instance;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_ApmStreamViewModel();
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The int passes through a ushort cast, so out-of-range values wrap: 70000 is stored as
        /// 4464 and -1 as 65535. newTaskID only rises when the incoming value differs from the
        /// stored one, so rewriting the same speed produces no new task id.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The string "OPEN" is parsed back to the enum inside PageCmd_Execute, so load and an
            // explicit open take exactly the same steps.
            PageCmd.Execute(MC_ApmStreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The (string) cast throws for a non-string parameter, and Enum.Parse throws for null
            // or an unknown name. A numeric string is also accepted even when it matches no
            // member; it then reaches neither case and does nothing.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)System.Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // tPage is not cleared by CLOSE, so PageThreadInit(30) runs only on the first
                    // OPEN and later opens just set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // MC_Mode is shared by all the effect pages, so opening this one replaces
                    // whichever mode another page chose.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    // Leaves MC_Mode and the stored speed as they are, so reopening resumes with
                    // the same values.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // A record is one row of the two-dimensional sendBuf.data, picked by writeAddr.
                // Column 0 takes the head command, 1 the master command and 3 the mode. Column 2
                // and columns from 6 up are not written here, so they keep whatever that row held
                // before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_STREAM;
                // Speed goes out low byte first: 300 (0x012C) puts 0x2C in column 4 and 0x01 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed) >> 8);
                // The row index moves only after every column is filled, then wraps modulo 512, so
                // the buffer is a 512-row ring: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
