/*
 * Exposes the APM stream speed stored in the shared
 * NavigationViewModel.Instance.mixCircle.apmStream and, while the page is open, queues that speed
 * into the active device's send ring. Property writes go straight into the shared store and
 * increment newTaskID. The Loaded event sends a command through PageCmd. OPEN starts the page
 * thread once, sets mre and selects this mode in MC_Mode. PageThread_Proc then fills one row of
 * sendBuf.data per call and advances writeAddr.
 */
using RenraDex.Helpers;
using RenraDex.Properties;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance; assigning null through the setter makes
        /// the next read build a fresh object.
        /// </summary>
        private static MC_ApmStreamViewModel instance;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmStreamViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Backed directly by the ushort speed1, so reads range from 0 to 65535. The setter
        /// truncates larger values, so 70000 is stored as 4464. newTaskID only moves when the
        /// stored value really changes.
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
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Sends a string looked up by key through PageCmd; it must match an MC_ApmStreamPageCmd
        /// name, or Enum.Parse throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatedStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter throws InvalidCastException, and an
            // unmatched name throws ArgumentException.
            switch ((MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // The page thread is created only while tPage is null; later OPENs reuse it
                    // and only set mre again.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // MC_Mode lives on the shared NavigationViewModel, so opening this page
                    // replaces whatever mode another page set.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is selected; nothing is queued then, and
            // writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                // Speed goes low byte first: 300 (0x012C) puts 0x2C at index 4 and 0x01 at index
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send buffer is used as a 512-row ring, so writeAddr 511 steps to 512 and
                // wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
