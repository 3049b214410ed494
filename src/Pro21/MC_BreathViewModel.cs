/*
 * Exposes the breath settings kept in NavigationViewModel.Instance.mixCircle.breath (speed, colour
 * and a custom-RGB flag) as bindable properties. Nothing is cached here, so every page that reads
 * mixCircle sees the same values. Loading the page sends PageCmd OPEN. On the first open, OPEN
 * calls PageThreadInit, then sets mre, marks BREATH as the current MC_Mode and increments
 * newTaskID. PageThread_Proc copies the current settings into one row of the connected device's
 * send buffer and advances that buffer's write position.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static MC_BreathViewModel _instance;
        /// <summary>
        /// Lazily created shared instance. A set replaces it, and setting null makes the next read
        /// build a fresh one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BreathViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Setters below increment newTaskID only when the stored value really changes. The int is
        /// truncated to 16 bits, so 70000 is stored as 4464 and -1 as 65535.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            // Each read builds a new brush from the stored r, g and b bytes. FromRgb sets alpha to
            // 255.
            get
            {
                return new SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                    NavigationViewModel.Instance.mixCircle.breath.g,
                    NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // Only the RGB channels are compared, so a brush that differs only in alpha is
                // ignored and newTaskID is not incremented.
                if(NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            // Unlike the speed and colour setters, this one increments newTaskID even when the
            // flag is unchanged.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The enum value is sent as its numeric string, which PageCmd_Execute parses back.
            PageCmd.Execute(Convert.ToString((int)MC_BreathPageCmd.OPEN));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Numeric strings parse too. A number with no named member matches no case and does
            // nothing. A parameter that is not a string throws on the cast.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // The page thread is created only once; reopening the page reuses it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // CLOSE leaves the thread, MC_Mode and stored settings as they are.
                case MC_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // Speed is split low byte first: 300 (0x012C) writes 44 at column 4 and 1 at
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // The write position wraps after row 511: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
