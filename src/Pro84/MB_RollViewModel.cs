/*
 * Holds the roll lighting speed for the view, stored in
 * NavigationViewModel.Instance.mixButtom.roll.speed1. A change to the speed bumps newTaskID. OPEN
 * makes ROLL the shared mode and sets mre, and CLOSE resets mre. PageThread_Proc copies
 * mixButtom.mode and the speed into the current slot of the selected connection's send buffer,
 * then steps the ring index forward.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        private static MB_RollViewModel _Instance;
        /// <summary>
        /// Lazily creates the shared instance on first read, without locking. Assigning null makes
        /// the next read create a fresh one.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RollViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                // An equal value is ignored, so newTaskID moves only on a real change. Values
                // above 65535 lose their high bits in the ushort cast, so 65536 is stored as 0.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region [INIT]
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading opens the page through the same OPEN command path.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name ignoring case. A name not in MB_RollPageCmd throws, and a
            // non-string parameter fails the cast.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // PageThreadInit is called only once, while tPage is null. Repeated OPEN
                    // commands only set mre, the mode and the flags.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_RollPageCmd.CLOSE:
                    // CLOSE only resets mre and IsEnabled. The roll speed and MB_Mode stay as they
                    // were.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion [INIT] END

        public override void PageThread_Proc()
        {
            // With no connection selected (conn_index -1), nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;    //操作类型


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;    //操作类型
                // Byte 2 is mixButtom.mode rather than MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Two bytes, low first. A speed of 1000 (0x03E8) writes 0xE8 to byte 3 and 0x03 to
                // byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.RollSpeed >> 8);
                // Steps to the next slot and wraps at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
