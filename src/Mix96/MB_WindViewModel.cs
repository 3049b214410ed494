/*
 * Binds the wind effect's speed and direction to NavigationViewModel.Instance.mixButtom.wind and
 * has its page thread write them as one row into the HID send buffer of the connection chosen by
 * conn_index. The setters update the shared wind settings and bump newTaskID. OPEN starts the page
 * thread once, calls mre.Set() and sets MB_Mode to WIND, and CLOSE calls mre.Reset() and clears
 * IsEnabled. The row layout matches the stream page's and differs only in where direction and
 * speed come from.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        private static MB_WindViewModel _Instance;
        /// <summary>
        /// Created on first read; assigning null makes the next read build a new instance.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                // The value is compared as int before the ushort cast, so setting 65537 is treated
                // as a change and stored as 1.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public byte Dir
        {
            // The wind effect's own direction; the ladder and stream pages keep theirs apart.
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                // Every set bumps newTaskID, even if the direction is unchanged.
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }

        #region 页面控制指令

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Lan.Instance["16800"]);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }


        public override void PageCmd_Execute(object parameter)
        {
            // Requires a string naming an MB_WindPageCmd member, matched without regard to case;
            // anything else throws.
            MB_WindPageCmd param = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (param)
            {
                case MB_WindPageCmd.OPEN:
                    // The page thread is created only once; after CLOSE, a new OPEN reuses tPage
                    // and just calls mre.Set().
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // CLOSE does not change MB_Mode back.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// 页面线程
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)//HID键盘设备已连接
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 copies mixButtom.mode and byte 3 the wind direction. Bytes 4–5 hold the
                // speed low byte first, so speed 520 (0x0208) gives 0x08 then 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
                // writeAddr wraps at 512, so row 511 is followed by row 0; bytes after 5 in the
                // row keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
