/*
 * Shows the horse effect settings on a WPF page and queues them for the connected device. No
 * setting is kept in this class: HorseSpeed, HorseColor and IsCustomRGB read and write
 * NavigationViewModel.Instance.mixCircle.horse directly, and changes increment the inherited
 * newTaskID. Opening the page calls PageThreadInit only while tPage is null, sets mre and switches
 * MC_Mode to horse; CLOSE resets mre. PageThread_Proc packs the current values into one row of the
 * active connection's send buffer.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_HorseViewModel : Helpers.ViewModelBase
    {
        private static MC_HorseViewModel _Instance = null;
        /// <summary>
        /// Created lazily on first get, without locking. The setter can replace the instance, and
        /// after it is set to null the next get builds a new one.
        /// </summary>
        public static MC_HorseViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_HorseViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// speed1 is a UInt16, so the int setter truncates: assigning 70000 stores 4464. Only a
        /// value that differs is written and bumps newTaskID.
        /// </summary>
        public int HorseSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each get builds a new opaque brush from the stored r, g and b. The setter compares only
        /// RGB, so a brush with the same RGB and a different alpha is no change. A null brush
        /// throws on value.Color.
        /// </summary>
        public SolidColorBrush HorseColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r, NavigationViewModel.Instance.mixCircle.horse.g, NavigationViewModel.Instance.mixCircle.horse.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R || NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G || NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike speed and color, this setter bumps newTaskID on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Sends OPEN through PageCmd, so loading the page and an explicit open follow the same
        /// path.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_HorsePageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN. Any other name throws
            // ArgumentException, and a parameter that is not a string fails the cast.
            switch ((MC_HorsePageCmd)Enum.Parse(typeof(MC_HorsePageCmd), (string)parameter, true))
            {
                case MC_HorsePageCmd.OPEN:
                    // The page thread is set up once. A later OPEN reuses it and only sets mre
                    // again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.HORSE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_HorsePageCmd.CLOSE:
                    // CLOSE leaves tPage and MC_Mode unchanged.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // An index of -1 means no connection, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row at writeAddr. Slots 2, 6 and 7 are not written and keep what the
                // row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.HORSE;
                // Speed goes low byte first: 300 (0x012C) puts 0x2C in slot 4 and 0x01 in slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((HorseSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each read of HorseColor builds a new brush, so these three slots build three.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;
                // Advance and wrap: 511 becomes 512 and then 0, which keeps writeAddr within 0 to
                // 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
