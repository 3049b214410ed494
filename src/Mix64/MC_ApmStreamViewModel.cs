/*
 * Holds the speed for one mix-circle lighting mode, stored in
 * NavigationViewModel.Instance.mixCircle.apmStream, and writes it into outgoing HID rows.
 * LoadedCmd_Execute sends OPEN through PageCmd. OPEN creates the page thread if tPage is still
 * null, sets mre, stores this mode in the shared MC_Mode and enables the page. CLOSE only resets
 * mre and disables the page. PageThread_Proc fills one row of the selected connection's 512-row
 * sendBuf and then advances writeAddr. A change of speed increments newTaskID.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private static MC_ApmStreamViewModel instance;
        /// <summary>
        /// Lazy single instance that is replaceable through the setter; setting it to null leads to
        /// a new instance on the next read.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmStreamViewModel();
                }
                return MC_ApmStreamViewModel.instance;
            }
            set
            {
                MC_ApmStreamViewModel.instance = value;
            }
        }


        /// <summary>
        /// Stores straight into speed1 as a ushort, so only the low 16 bits survive; -1 becomes
        /// 65535. newTaskID changes only when the stored value differs from the new one.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {                
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID = newTaskID + 1;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MC_ApmStreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Expects a string naming an MC_ApmStreamPageCmd member, in any letter case. Other
            // parameter types throw InvalidCastException, and unknown names throw
            // ArgumentException from Enum.Parse.
            MC_ApmStreamPageCmd command = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);

            switch (command)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        // PageThreadInit is skipped once tPage is set, so a second OPEN does not
                        // call it again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        this.newTaskID = this.newTaskID + 1;

                        IsEnabled = true;
                        break;
                    }
                case MC_ApmStreamPageCmd.CLOSE:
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
            // When no connection is selected (conn_index is -1), the row is not written and
            // writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row bytes written are 0 and 1 (fixed values), 3 (mode code 0x02), and 4 and 5
                // (speed); every other byte in the row keeps its old content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;

                // Little-endian split of the speed: 513 (0x0201) puts 0x01 in byte 4 and 0x02 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);

                // The increment and modulo keep writeAddr within 0 to 511, so after row 511 the
                // next write lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
