/*
 * Binds the bump effect settings held in NavigationViewModel.Instance.mixButtom.bump and queues
 * them for the active device connection. Setters write into that shared structure and bump
 * newTaskID. The colour setter only acts once OPEN has enabled the page. OPEN creates the page
 * thread on first use, sets mre, selects BUMP mode and sets IsEnabled; CLOSE resets mre and clears
 * IsEnabled. PageThread_Proc copies speed, custom-colour flag and RGB into one row of the
 * connection's 512-row send buffer.
 */
using System;
using System.Windows;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F {
    public class MB_BumpViewModel : ViewModelBase {
        /// <summary>
        /// Built on the first read of Instance; the setter can swap in another object.
        /// </summary>
        private static MB_BumpViewModel _instance;
        public static MB_BumpViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new MB_BumpViewModel();
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        /// <summary>
        /// The ushort cast wraps out-of-range input, so 65536 is stored as 0. newTaskID changes
        /// only when the stored speed differs from the value.
        /// </summary>
        public int BumpSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.bump.speed1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value) {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every read creates a new opaque brush from the stored r, g and b bytes.
        /// </summary>
        public SolidColorBrush BumpColor {
            get {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r,
                    NavigationViewModel.Instance.mixButtom.bump.g,
                    NavigationViewModel.Instance.mixButtom.bump.b));
            }
            // Only R, G and B are compared and stored, and the brush's alpha is dropped. A change
            // in any channel increments newTaskID once.
            set {
                if (IsEnabled)//当处于激活状态时，才响应用户事件的处理，以避免在初始化过程中也执行数据写入导致初始化失败的现象。
                    if (NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B) {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }
            }
        }
        /// <summary>
        /// Increments newTaskID on every set, including one that repeats the current value.
        /// </summary>
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            }
            set {
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
                newTaskID++;
            }
        }
        public MB_BumpViewModel() {
        }

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute(MB_BumpPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }

        public override void PageCmd_Execute(object parameter) {
            // Case is ignored when matching names; an unknown string makes Enum.Parse throw.
            MB_BumpPageCmd actionParam = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true);
            switch (actionParam) {
                case MB_BumpPageCmd.OPEN:
                    // A single page thread is reused across OPENs. IsEnabled is set after MB_Mode
                    // and newTaskID are updated.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BumpPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc() {
            // With conn_index at -1 there is no active connection, so the call returns without
            // writing.
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Writes fixed bytes to columns 0 to 2, speed to 4 and 5, the flag to 8 and RGB to
                // 9 to 11. Columns 3, 6 and 7 are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 15;
                // Speed is split low byte first: 1000 gives 232 in column 4 and 3 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // Moves to the next row after filling this one, wrapping at 512 so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
