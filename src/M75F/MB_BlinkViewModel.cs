/*
 * Binds the blink effect settings held in NavigationViewModel.Instance.mixButtom.blink and queues
 * them for the active device connection. The property setters write directly into that shared
 * structure and increment newTaskID. Colour changes are accepted only while IsEnabled is true.
 * OPEN builds the page thread on first use, sets mre, selects the BLINK mode and then enables the
 * page, while CLOSE resets mre and disables it. PageThread_Proc packs direction, speed,
 * custom-colour flag and RGB into one row of the connection's 512-row send buffer.
 */
using System;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F {
    public class MB_BlinkViewModel : ViewModelBase {
        /// <summary>
        /// Created by the Instance getter on first read, and replaceable through its setter.
        /// </summary>
        private static MB_BlinkViewModel _instance;
        public static MB_BlinkViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new MB_BlinkViewModel();
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        /// <summary>
        /// The int is cast to ushort when stored, so 70000 becomes 4464. newTaskID only rises when
        /// the incoming value differs from the stored speed.
        /// </summary>
        public int BlinkSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value) {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from the stored r, g and b bytes with full opacity.
        /// </summary>
        public SolidColorBrush BlinkColor {
            get {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r,
                    NavigationViewModel.Instance.mixButtom.blink.g,
                    NavigationViewModel.Instance.mixButtom.blink.b));
            }
            // Only the colour of the incoming brush is kept, compared channel by channel; the
            // alpha is not stored. newTaskID rises only if at least one of R, G or B differs.
            set {
                if (IsEnabled)//当处于激活状态时，才响应用户事件的处理，以避免在初始化过程中也执行数据写入导致初始化失败的现象。
                    if (NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R ||
                                        NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G ||
                                        NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B) {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
            }
        }
        /// <summary>
        /// Unlike the speed and colour setters, this setter and Dir's increment newTaskID even when
        /// the value is unchanged.
        /// </summary>
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }
            set {
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        public byte Dir {
            get {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }
            set {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                newTaskID++;
            }
        }
        public MB_BlinkViewModel() {
        }

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute(MB_BlinkPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }

        public override void PageCmd_Execute(object parameter) {
            // Matching ignores case, so "close" selects CLOSE. An unknown name makes Enum.Parse
            // throw.
            MB_BlinkPageCmd actionParam = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);
            switch (actionParam) {
                case MB_BlinkPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so repeated OPENs reuse one
                    // thread. IsEnabled is turned on after the mode and newTaskID are set.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc() {
            // A conn_index of -1 means no active connection, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Fills the row at writeAddr with three fixed bytes in columns 0 to 2, then
                // direction in 3, speed in 4 and 5, the flag in 8 and RGB in 9 to 11. Columns 6
                // and 7 keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed is written low byte first: 300 (0x012C) puts 44 in column 4 and 1 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Advances to the next row only after every column has been written. The modulo
                // wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
