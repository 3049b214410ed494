/*
 * Binds the blink settings kept in NavigationViewModel.Instance.mixWheel.blink (speed, colour and
 * custom-colour flag) and writes them into the send buffer of the active connection. Setters store
 * straight into that shared record and increment newTaskID on a change. OPEN calls PageThreadInit
 * once, calls mre.Set, sets MW_Light_Mode to 6 and enables the page, and CLOSE calls mre.Reset and
 * disables it. PageThread_Proc fills one sendBuf slot at writeAddr and moves writeAddr on,
 * wrapping at 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MW_BlinkViewModel : ViewModelBase
    {
        static MW_BlinkViewModel _Instance = null;
        /// <summary>
        /// Lazily created on first read; any assignment replaces it, and null makes the next read
        /// create another.
        /// </summary>
        public static MW_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MW_BlinkViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }

        }
        /// <summary>
        /// Backed by blink.speed1; the setter casts to byte and bumps newTaskID only when the new
        /// value differs from the stored one.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.blink.speed1 = (byte)value;
                    newTaskID++;
                }

            }
        }
        /// <summary>
        /// A new opaque brush is returned on each read; the setter stores R, G and B only, ignoring
        /// alpha, and increments newTaskID when any channel changes. Passing null throws.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixWheel.blink.r, NavigationViewModel.Instance.mixWheel.blink.g, NavigationViewModel.Instance.mixWheel.blink.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.blink.r != value.Color.R || NavigationViewModel.Instance.mixWheel.blink.g != value.Color.G || NavigationViewModel.Instance.mixWheel.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// This setter bumps newTaskID on every assignment, including one that repeats the current
        /// value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Sends OPEN through PageCmd rather than calling PageCmd_Execute directly.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MW_BlinkPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name throws ArgumentException and a non-string
            // parameter throws InvalidCastException.
            MW_BlinkPageCmd cmd = (MW_BlinkPageCmd)Enum.Parse(typeof(MW_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MW_BlinkPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null; mre.Set is repeated on
                        // every OPEN and paired with mre.Reset under CLOSE.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // 6 equals the mode byte this page's PageThread_Proc writes at index 3.
                        NavigationViewModel.Instance.MW_Light_Mode = 6;

                        newTaskID++;
                        IsEnabled = true;
                    }

                    break;
                case MW_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Writes nothing when conn_index is -1; otherwise it fills the slot at that
            // connection's current writeAddr.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;	// 预留
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;	// 类型
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x06;    // 灯光模式
                // Indexes 4 and 5 hold the speed low byte first: a speed of 50 gives 50 at index 4
                // and 0 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((uint)BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BlinkColor is read once per channel, each read building a new brush from the
                // stored blink values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // The index moves on only after all bytes are in place and wraps at 512, so slot
                // 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
