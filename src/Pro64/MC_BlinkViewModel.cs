/*
 * Holds the speed, colour and custom-colour flag for one lighting mode in
 * NavigationViewModel.Instance.mixCircle.blink. While its page is open, it writes them as rows
 * into the connected device's outgoing buffer. The property setters write straight to that shared
 * record and bump newTaskID. OPEN creates the page thread on first use, sets mre, switches MC_Mode
 * to BLINK and enables the page, and CLOSE resets mre and disables it. PageThread_Proc fills a row
 * with mode code 8, the speed, the flag and R, G, B, then advances the ring index.
 */
using RenraDex.Helpers;
using System;
using static RenraDex.Helpers.Functions;
using namResource = RenraDex.Properties.Resources;

namespace RenraDex.Keyboard.Pro64
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private static MC_BlinkViewModel instance;

        #region UI对象

        #endregion

        /// <summary>
        /// The instance is created lazily on the first get with no locking. Setting null forces a
        /// new instance on the next read.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_BlinkViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }

            set
            {
                // The int is checked before the ushort cast, so out-of-range values wrap: 70000 is
                // stored as 4464 and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }


        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            get
            {
                // Each get returns a new opaque brush built from the stored channels. Alpha is not
                // kept, so any alpha set earlier reads back as 255.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r,
                                                                                  NavigationViewModel.Instance.mixCircle.blink.g,
                                                                                  NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {

                // Only R, G and B are compared, so changing just alpha is ignored and does not
                // bump newTaskID. Passing null throws at value.Color.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;

                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }

            set
            {
                // This setter bumps newTaskID on every write, including a write of the current
                // value.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }


        #region UI Functions
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Functions.Keys.INIT);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case but throws for a non-string parameter or an unknown name.
            // Parsed names other than OPEN and CLOSE reach default and do nothing.
            MC_BlinkPageCmd s = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (s)
            {
                case MC_BlinkPageCmd.OPEN:
                    // The thread is created with argument 30 only while tPage is null. Later OPENs
                    // only set mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 流程线程

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is written and writeAddr does not advance.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // The speed is written low byte then high byte: 500 (0x01F4) gives 0xF4 in byte 4
                // and 0x01 in byte 5. Bytes 2, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // The flag goes into byte 8 as stored, and the colour into bytes 9 to 11. Each
                // BlinkColor read builds its own brush from the same stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // The index wraps modulo 512, so the write after row 511 lands on row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

    }
}
