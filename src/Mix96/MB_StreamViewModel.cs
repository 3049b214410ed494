/*
 * Binds the stream effect's speed and direction to NavigationViewModel.Instance.mixButtom.stream
 * and has its page thread write them as one row into the HID send buffer of the connection chosen
 * by conn_index. The setters store into those shared settings and bump newTaskID. OPEN starts the
 * page thread once and calls mre.Set(), and CLOSE calls mre.Reset(). PageThread_Proc then reads
 * back the same properties the setters wrote.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        private static MB_StreamViewModel _Instance;
        /// <summary>
        /// Built lazily on first read; assigning null makes the next read create a fresh instance.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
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
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set
            {
                // speed1 is a ushort, but the comparison runs as int before the cast, so setting
                // 70000 counts as a change and stores 4464 (70000 − 65536).
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    // newTaskID moves only on a real change.
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public byte Dir
        {
            // The stream effect's own direction; the ladder and wind pages keep theirs apart.
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.dir;
            }
            set
            {
                // Unlike the speed, a direction set bumps newTaskID even when the byte is
                // unchanged.
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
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
            // The parameter must be a string naming an MB_StreamPageCmd member, matched without
            // regard to case; a non-string throws InvalidCastException and an unknown name makes
            // Enum.Parse throw.
            MB_StreamPageCmd param = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (param)
            {
                case MB_StreamPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; CLOSE leaves tPage in
                    // place, so later OPENs just call mre.Set() again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // CLOSE does not change MB_Mode back.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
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
                // Fills row writeAddr: bytes 0 and 1 are fixed, byte 2 is mixButtom.mode, byte 3
                // the direction, and bytes 4–5 the speed low byte first, so speed 300 (0x012C)
                // gives 0x2C then 0x01; later bytes of the row are left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The write index wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
