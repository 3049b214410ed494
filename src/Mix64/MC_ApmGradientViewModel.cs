/*
 * Holds the speed for one mix-circle lighting mode and packs it into outgoing HID rows. The speed
 * is kept in NavigationViewModel.Instance.mixCircle.apmGradient, so the view and the packet writer
 * share one value. An OPEN page command, which LoadedCmd_Execute sends automatically, does four
 * things: it starts the page thread if none exists, sets mre, makes this mode the shared MC_Mode
 * and enables the page. CLOSE resets mre and disables the page. PageThread_Proc writes one row
 * into the selected connection's sendBuf ring. Every change of speed bumps newTaskID.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        private static MC_ApmGradientViewModel instance;
        /// <summary>
        /// Created lazily on first read. The setter can replace the instance, and assigning null
        /// makes the next read build a fresh one.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmGradientViewModel();
                }
                return MC_ApmGradientViewModel.instance;
            }
            set
            {
                MC_ApmGradientViewModel.instance = value;
            }
        }


        /// <summary>
        /// Reads and writes speed1 directly, without a local copy. The setter casts to ushort,
        /// which keeps only the low 16 bits, so 65537 is stored as 1. newTaskID goes up only when
        /// the stored value actually differs.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {                
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID = newTaskID + 1;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MC_ApmGradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_ApmGradientPageCmd member, matched
            // without regard to case. Any other object throws InvalidCastException, and an unknown
            // name makes Enum.Parse throw ArgumentException.
            MC_ApmGradientPageCmd command = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);

            switch (command)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // PageThreadInit is called only while tPage is still null, so OPEN can be
                        // sent again without calling it twice.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        this.newTaskID = this.newTaskID + 1;

                        IsEnabled = true;
                        break;
                    }
                case MC_ApmGradientPageCmd.CLOSE:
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
            // When conn_index is -1, nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout at data[writeAddr, n]: bytes 0 and 1 are fixed values, byte 3 is this
                // mode's code 0x01, and bytes 4 and 5 hold the speed. This method leaves byte 2
                // and all bytes from 6 on untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;

                // The speed is written low byte first. For 300 (0x012C), byte 4 gets 0x2C and byte
                // 5 gets 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);

                // Advances the ring position and wraps it at 512 rows. From 511 it becomes 512 and
                // then 0, so row 0 is written next.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
