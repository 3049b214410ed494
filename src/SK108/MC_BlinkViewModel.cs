/*
 * Holds speed, colour and the custom-colour flag for one light-ring mode and encodes them into
 * device reports. Every property goes straight to NavigationViewModel.Instance.mixCircle.blink, so
 * this object keeps no copies of the values. A real change to speed or colour, and any flag
 * assignment, bumps newTaskID. OPEN creates the page thread once, sets mre and selects BLINK as
 * MC_Mode. PageThread_Proc fills one send-ring slot with mode 8, the speed, the flag and RGB.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    //模式
    /// <summary>
    /// Settings page for the light-ring blink mode. It holds speed, colour and the custom-colour
    /// flag, and queues them with mode byte 8.
    /// </summary>
    public class MC_BlinkViewModel : ViewModelBase
    {
        static MC_BlinkViewModel _Instance;
        /// <summary>
        /// Built on first read. The setter can replace it, and storing null causes a rebuild on the
        /// next read.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BlinkViewModel();
                }
                return _Instance;
            }

            set { _Instance = value; }
        }
        //速度
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    // Values above 65535 lose their high bits in the cast; 65536 becomes 0.
                    // newTaskID changes only for a differing value.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        //颜色
        public SolidColorBrush BlinkColor
        {
            get
            {
                // Each read returns a fresh, fully opaque brush made from the stored channels.
                // Editing the returned brush does not change the stored colour.
                return new SolidColorBrush(
                    Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r,
                    NavigationViewModel.Instance.mixCircle.blink.g,
                    NavigationViewModel.Instance.mixCircle.blink.b)
                    );
            }
            set
            {
                // Any one differing channel triggers a store of all three. Alpha is ignored, and a
                // null brush throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                { NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set {
                // This setter stores the flag and bumps newTaskID without checking whether the
                // value differs.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = (value);
                newTaskID++;
            }
        }
        //命令集//测试
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        //命令行为
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            string type = parameter as string;

            // Case-insensitive parse. A null or unrecognised name throws, so callers must pass a
            // valid MC_BlinkPageCmd name.
            MC_BlinkPageCmd che = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), type, true);

            switch (che)
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        // The thread is started only the first time. CLOSE keeps tPage, so later
                        // OPENs reuse it after setting mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    {
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        //线程
        public override void PageThread_Proc()
        {
            // Nothing is written when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are 8 and 11, and byte 3 is mode number 8. Bytes 2, 6 and 7 are
                // left as the slot already held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // Speed is sent low byte first: 258 becomes 2 here and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // Byte 8 takes the flag and bytes 9 to 11 take R, G and B. Each channel read
                // builds a new brush from the shared blink record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Advances to the next slot; the modulo keeps the index within the 512-slot ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
