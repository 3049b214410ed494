/*
 * Binds the cross effect settings held in NavigationViewModel.Instance.mixButtom.cross and queues
 * them for the active device connection. Setters change that shared structure directly and
 * increment newTaskID. Colour edits are accepted only while IsEnabled is set. OPEN prepares the
 * page thread once, sets mre, selects CROSS mode and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc places speed, custom-colour flag and RGB into one row of the
 * connection's 512-row send buffer.
 */
using System;
using System.Windows;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F {
    public class MB_CrossViewModel : ViewModelBase {
        /// <summary>
        /// Filled by the Instance getter on first use; the setter allows replacing it.
        /// </summary>
        private static MB_CrossViewModel _instance;
        public static MB_CrossViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new MB_CrossViewModel();
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        /// <summary>
        /// Values are cast to ushort, so 66000 is stored as 464. newTaskID only rises on an actual
        /// change.
        /// </summary>
        public int CrossSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value) {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Reads return a new fully opaque brush made from the stored r, g and b bytes.
        /// </summary>
        public SolidColorBrush CrossColor {
            get {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r,
                    NavigationViewModel.Instance.mixButtom.cross.g,
                    NavigationViewModel.Instance.mixButtom.cross.b));
            }
            // The new colour is compared channel by channel, and its alpha is never stored. Any
            // difference writes all three channels and increments newTaskID.
            set {
                if (IsEnabled)//当处于激活状态时，才响应用户事件的处理，以避免在初始化过程中也执行数据写入导致初始化失败的现象。
                    if (NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B) {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
            }
        }
        /// <summary>
        /// newTaskID is incremented on every assignment, even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }
            set {
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
                newTaskID++;
            }
        }
        public MB_CrossViewModel() {
        }

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute(MB_CrossPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }

        public override void PageCmd_Execute(object parameter) {
            // Names match without regard to case; an unrecognised name makes Enum.Parse throw.
            MB_CrossPageCmd actionParam = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);
            switch (actionParam) {
                case MB_CrossPageCmd.OPEN:
                    // PageThreadInit only runs while tPage is null. IsEnabled is switched on after
                    // the mode and newTaskID updates.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_CrossPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc() {
            // Skips all writes when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Columns 0 to 2 get fixed values, 4 and 5 the speed, 8 the flag and 9 to 11 the
                // RGB. Columns 3, 6 and 7 keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 14;
                // Little-endian split: a speed of 513 (0x0201) puts 1 in column 4 and 2 in column
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // writeAddr advances only after the row is filled, and the modulo wraps 511 back
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
