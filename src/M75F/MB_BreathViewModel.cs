/*
 * Binds the breath effect settings held in NavigationViewModel.Instance.mixButtom.breath and
 * queues them for the active device connection. Setters store straight into that shared structure
 * and increment newTaskID. The colour setter is ignored until OPEN has set IsEnabled. OPEN builds
 * the page thread once, sets mre, selects BREATH mode and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc writes speed, custom-colour flag and RGB into one row of the
 * connection's 512-row send buffer.
 */
using System;
using System.Windows;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F {
    public class MB_BreathViewModel : ViewModelBase {
        /// <summary>
        /// Created by the Instance getter on first read; the setter may replace it.
        /// </summary>
        private static MB_BreathViewModel _instance;
        public static MB_BreathViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new MB_BreathViewModel();
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        /// <summary>
        /// Stored as ushort, so an int outside 0 to 65535 wraps: -1 becomes 65535. newTaskID rises
        /// only when the value actually changes.
        /// </summary>
        public int BreathSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value) {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter returns a new opaque brush built from the stored r, g and b bytes on every
        /// read.
        /// </summary>
        public SolidColorBrush BreathColor {
            get {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, 
                    NavigationViewModel.Instance.mixButtom.breath.g, 
                    NavigationViewModel.Instance.mixButtom.breath.b));
            }
            // Compares each channel and stores all three when any differs. The incoming alpha is
            // discarded.
            set {
                if(IsEnabled)//当处于激活状态时，才响应用户事件的处理，以避免在初始化过程中也执行数据写入导致初始化失败的现象。
                if(NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B) {
                    NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;                    
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// This setter increments newTaskID on every assignment, even with an unchanged value.
        /// </summary>
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        public MB_BreathViewModel() {
        }

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }

        public override void PageCmd_Execute(object parameter) {
            // Matching ignores case; an unknown command name makes Enum.Parse throw.
            MB_BreathPageCmd actionParam = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (actionParam) {
                case MB_BreathPageCmd.OPEN:
                    // The thread is created only while tPage is null. Enabling comes last, after
                    // the mode switch and the newTaskID increment.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc() {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Fills columns 0 to 2 with fixed values, speed in 4 and 5, the flag in 8 and RGB
                // in 9 to 11. Columns 3, 6 and 7 of the row are not assigned here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // Low byte first: a speed of 1000 (0x03E8) gives 232 in column 4 and 3 in column
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // The row is complete before writeAddr moves on, and the modulo turns 511 into 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
