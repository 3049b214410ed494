/*
 * Keeps the speed setting of the APM_STREAM lighting mode and queues it as a short record for the
 * active HID connection. StreamSpeed reads and writes
 * NavigationViewModel.Instance.mixCircle.apmStream directly and increments newTaskID only on a
 * real change. OPEN creates the page thread on first use, calls mre.Set, records APM_STREAM as the
 * current MC_Mode and enables the page. CLOSE calls mre.Reset and disables it. PageThread_Proc
 * writes the speed into the next send-buffer row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private static MC_ApmStreamViewModel _instance;
        /// <summary>
        /// Created lazily on the first read; the setter can swap in another instance or null, and
        /// null causes a rebuild on the next read.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmStreamViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// The int value is cast to UInt16 when stored, so 70000 becomes 4464. An equal value skips
        /// both the write and the newTaskID increment.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_ApmStreamPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing. An unknown name throws, and so does a parameter that
            // is not a string.
            switch ((MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening the page reuses
                    // the existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With no connection index (-1), this pass queues nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // This mode's record sets only bytes 0, 1, 3, 4 and 5; it carries no colour or
                // custom-RGB bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_STREAM;
                // Little-endian speed: 513 (0x0201) gives byte 4 = 0x01 and byte 5 = 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The write index wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
