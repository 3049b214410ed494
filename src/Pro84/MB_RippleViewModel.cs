/*
 * Holds the ripple lighting speed for the view, kept in
 * NavigationViewModel.Instance.mixButtom.ripple.speed1 rather than in this class. Changing the
 * speed bumps newTaskID. OPEN makes RIPPLE the shared mode and sets mre, and CLOSE resets mre.
 * PageThread_Proc writes mixButtom.mode and the speed into the next slot of the current
 * connection's send buffer, then moves the write index on.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        private static MB_RippleViewModel _Instance;
        /// <summary>
        /// Created on first read without locking. The setter can replace the instance, or clear it
        /// so the next read creates a new one.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RippleViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                // Compares before storing, so an unchanged value doesn't bump newTaskID. The
                // ushort cast keeps only the low 16 bits, so 70000 is stored as 4464. No change
                // notice is raised.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        

        #region [INIT]
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load takes the same path as an explicit OPEN.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of the string parameter. Unknown names make Enum.Parse throw.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // Only an OPEN that finds tPage null calls PageThreadInit. Later ones just set
                    // mre and the mode again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_RipplePageCmd.CLOSE:
                    // CLOSE leaves the stored speed and MB_Mode untouched.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion [INIT] END

        public override void PageThread_Proc()
        {
            // When conn_index is -1, the slot is not written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;    //操作类型


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;    //操作类型
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode value set on OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written low byte first. For example, 300 (0x012C) gives byte 3 =
                // 0x2C and byte 4 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.RippleSpeed >> 8);
                // Moves to the next slot, and the modulo brings 511 + 1 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
