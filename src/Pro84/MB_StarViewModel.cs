/*
 * Holds the star lighting settings for the view: a speed in
 * NavigationViewModel.Instance.mixButtom.star.speed1 and a count in star.speed2. Each setter
 * stores to that shared structure and bumps newTaskID only on a real change. OPEN makes STAR the
 * shared mode and sets mre, and CLOSE resets mre. PageThread_Proc writes the mode, the speed and
 * the count into the next slot of the current connection's send buffer, then advances the write
 * index.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        private static MB_StarViewModel _Instance;
        /// <summary>
        /// The first read creates the instance, with no locking. The setter replaces it, and null
        /// forces a new one on the next read.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                // Skips equal values, so newTaskID only moves on a change. The ushort cast drops
                // bits above 16, so 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The count is kept in speed2 of the star settings, next to the speed in speed1.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                // Same rule as StarSpeed: the value is compared first, then cut to 16 bits when
                // stored. No change notice is raised for either property.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region [INIT]
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the OPEN command path.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of the string parameter. An unknown name makes Enum.Parse
            // throw.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null. A second OPEN just sets mre,
                    // the mode and the flags again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_StarPageCmd.CLOSE:
                    // CLOSE leaves the speed, the count and MB_Mode untouched.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion [INIT] END

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;    //操作类型


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;    //操作类型
                // Byte 2 takes mixButtom.mode, not MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes little-endian into bytes 3 and 4. For example, 258 (0x0102) gives
                // 0x02 then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StarSpeed >> 8);
                // The count follows in bytes 5 and 6, low byte first. For example, a count of 5
                // writes 5 then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)this.StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.StarCnt >> 8);
                // Advances the ring index and wraps at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
