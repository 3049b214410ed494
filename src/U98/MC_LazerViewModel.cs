/*
 * Exposes the lazer effect's speed, colour and custom-colour flag, which are read from and written
 * to NavigationViewModel.Instance.mixCircle.lazer, so every user of that record sees the same
 * values. Accepted changes bump newTaskID. PageThread_Proc packs the current values into the
 * active connection's send buffer, one slot per call. OPEN makes LAZER the current MC_Mode and
 * sets mre, creating the page thread only when tPage is null. CLOSE resets mre and disables the
 * page.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows.Media;

    /// <summary>
    ///激光效果
    /// </summary>
    public class MC_LazerViewModel : ViewModelBase
    {
        /// <summary>
        /// Built lazily by the Instance getter. A value assigned through the setter, including
        /// null, takes its place.
        /// </summary>
        private static MC_LazerViewModel _instance;
        public static MC_LazerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_LazerViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Values outside 0 to 65535 wrap on the ushort cast: 65536 is stored as 0. An unchanged
        /// value does not bump newTaskID.
        /// </summary>
        public Int32 LazerSpeed
        {
            get
            { return NavigationViewModel.Instance.mixCircle.lazer.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Returns a fresh brush with alpha 255 on every read, so PageThread_Proc builds three
        /// brushes to fill bytes 9 to 11.
        /// </summary>
        public SolidColorBrush LazerColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r, NavigationViewModel.Instance.mixCircle.lazer.g, NavigationViewModel.Instance.mixCircle.lazer.b));
            }
            set
            {
                // Alpha is ignored in both the comparison and the store. The value must not be
                // null.
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B )
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// newTaskID is bumped on each set, whether or not the byte changed.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// The StringTable 16800 text must parse, ignoring case, to an MC_LazerPageCmd name, or
        /// Enum.Parse in PageCmd_Execute throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            MC_LazerPageCmd cmd = (MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true);//将string转换为枚举
            switch (cmd)
            {
                case MC_LazerPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so later OPEN commands
                    // skip it once tPage is set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MC_Mode is set and newTaskID is bumped on every OPEN, even when LAZER is
                    // already the mode.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_LazerPageCmd.CLOSE:
                    // Stored lazer settings and MC_Mode are left unchanged by CLOSE.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no packet is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//COMMAND
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;//数据长度
                // Byte 3 is 12 for this view model. The horse, normally, star, stream and timer
                // view models write 13, 7, 6, 5 and 10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 12;

                // Little-endian speed: 513 puts 1 in byte 4 and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LazerSpeed >> 8);
                // The flag goes in byte 8 and the colour in bytes 9 to 11. Bytes 2, 6 and 7 of the
                // slot are not set here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;

                // writeAddr advances one slot per packet and the modulo wraps it, so 511 becomes
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
