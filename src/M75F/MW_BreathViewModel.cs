/*
 * Binds the breath settings in NavigationViewModel.Instance.mixWheel.breath (speed, colour and
 * custom-colour flag) and packs them into the send buffer of the active connection. Setters write
 * into that shared record and increment newTaskID when they record a change. OPEN calls
 * PageThreadInit once, calls mre.Set, sets MW_Light_Mode to 1 and enables the page, and CLOSE
 * calls mre.Reset and disables it. PageThread_Proc fills the sendBuf slot at writeAddr and then
 * advances writeAddr modulo 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MW_BreathViewModel : ViewModelBase
    {
        static MW_BreathViewModel _Instance = null;
        /// <summary>
        /// Built on first read; a setter call swaps the shared instance, and null forces a new one
        /// on the next read.
        /// </summary>
        public static MW_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MW_BreathViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }

        }
        /// <summary>
        /// Mirrors breath.speed1; writes are narrowed to byte and only a differing value is stored
        /// and bumps newTaskID.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.breath.speed1 = (byte)value;
                    newTaskID++;
                }

            }
        }
        /// <summary>
        /// Reads return a new brush with alpha 255 built from the stored channels; writes keep R, G
        /// and B, drop alpha, and count a change if any channel differs. A null brush throws.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixWheel.breath.r, NavigationViewModel.Instance.mixWheel.breath.g, NavigationViewModel.Instance.mixWheel.breath.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.breath.r != value.Color.R || NavigationViewModel.Instance.mixWheel.breath.g != value.Color.G || NavigationViewModel.Instance.mixWheel.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.breath.b = value.Color.B;

                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Increments newTaskID on every set, even when the flag already holds that value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Issues OPEN through PageCmd, the same route used by MixWheelViewModel to send CLOSE.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MW_BreathPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Ignores case when parsing; a name outside the enum throws ArgumentException and a
            // non-string parameter fails the cast.
            MW_BreathPageCmd cmd = (MW_BreathPageCmd)Enum.Parse(typeof(MW_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MW_BreathPageCmd.OPEN:
                    {
                        // PageThreadInit(30) is only called while tPage is null; each OPEN still
                        // calls mre.Set, which CLOSE reverses with mre.Reset.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // 1 matches the mode byte written at index 3 by PageThread_Proc.
                        NavigationViewModel.Instance.MW_Light_Mode = 1;

                        newTaskID++;
                        IsEnabled = true;
                    }

                    break;
                case MW_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped entirely when conn_index is -1; otherwise the slot at that connection's
            // writeAddr is filled.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;	// 预留
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;	// 类型
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;    // 灯光模式
                // The speed goes low byte first into indexes 4 and 5: a speed of 120 gives 120 at
                // index 4 and 0 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((uint)BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read constructs a fresh brush from breath.r, breath.g and breath.b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Moving writeAddr only after the slot is complete, then taking it modulo 512,
                // wraps the ring: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
