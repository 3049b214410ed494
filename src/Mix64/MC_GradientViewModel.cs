/*
 * Holds the speed for one mix-circle lighting mode, kept in
 * NavigationViewModel.Instance.mixCircle.gradient, and packs it into outgoing HID rows. OPEN, sent
 * by LoadedCmd_Execute when the page loads, creates the page thread if tPage is null, sets mre,
 * stores this mode in MC_Mode and enables the page. CLOSE resets mre and disables the page.
 * PageThread_Proc writes one row into the selected connection's sendBuf ring. Unlike its sibling
 * pages, it takes the row's mode byte from the shared MC_Mode rather than from a constant.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_GradientViewModel : ViewModelBase
    {
        private static MC_GradientViewModel instance;
        /// <summary>
        /// Created on first read. The setter can swap the instance, and null makes the next read
        /// create a new one.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_GradientViewModel();
                }
                return MC_GradientViewModel.instance;
            }
            set
            {
                MC_GradientViewModel.instance = value;
            }
        }


        /// <summary>
        /// The value is stored through a ushort cast, so anything above 65535 keeps only its low 16
        /// bits. newTaskID is bumped only when speed1 changes.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.gradient.speed1; }
            set
            {                
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID = newTaskID + 1;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MC_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively into MC_GradientPageCmd. A
            // non-string throws InvalidCastException, and an unknown name throws
            // ArgumentException.
            MC_GradientPageCmd command = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);

            switch (command)
            {
                case MC_GradientPageCmd.OPEN:
                    {
                        // PageThreadInit is called only while tPage is null, so reopening the page
                        // does not repeat it.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                        this.newTaskID = this.newTaskID + 1;

                        IsEnabled = true;
                        break;
                    }
                case MC_GradientPageCmd.CLOSE:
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
            // If conn_index is -1, no row is written and writeAddr is not advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                // Byte 3 is whatever MC_Mode holds when the row is written, truncated to a byte.
                // OPEN sets it to GRADIENT, but if another page's OPEN changes MC_Mode later, rows
                // from here carry that page's mode instead.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;

                // The speed is written low byte first: 600 (0x0258) puts 0x58 in byte 4 and 0x02
                // in byte 5. Byte 2 and bytes from 6 on are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.GradientSpeed >> 8);

                // Moves to the next of 512 rows, wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
