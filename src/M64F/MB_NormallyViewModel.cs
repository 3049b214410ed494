/*
 * Holds the Normally lighting settings of the M64F keyboard and sends them to the connected
 * device. The colour and the custom-RGB flag live in the normally block of
 * NavigationViewModel.Instance.mixButtom, and each change increments newTaskID. OPEN starts or
 * resumes the page thread and sets MB_Mode to NORMALLY, while CLOSE resets mre. On each tick the
 * thread writes the mode, the flag and the colour into one send-buffer row and advances the write
 * index. This effect has no speed setting, so bytes 4 and 5 of the row are left untouched.
 */
using System;
using System.Windows.Media;

using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M64F {
    /// <summary>
    /// 该类的说明：NormallyViewModel页面逻辑对象类
    /// </summary>
    public class MB_NormallyViewModel : ViewModelBase {
        //单件类实例化
        static MB_NormallyViewModel _Instace = null;
        /// <summary>
        /// 该类的属性：唯一实例对象，单体模式类
        /// </summary>
        public static MB_NormallyViewModel Instance {
            // The shared instance can be replaced or nulled. After null, the next get builds a new
            // one.
            set {
                _Instace = value;
            }
            get {
                // The instance is built on the first read only.
                if (_Instace == null) {
                    _Instace = new MB_NormallyViewModel();
                }
                return _Instace;
            }
        }

        /// <summary>
        /// 该类的属性：颜色
        /// </summary>
        public SolidColorBrush NormallyColor {
            get {
                // Each read creates a new brush, so changes made to the returned brush never reach
                // the stored bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set {
                // No IsEnabled check guards this setter, so the colour is stored even while the
                // page is closed. A change in any single channel counts.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B) {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    ++newTaskID;
                    // This is the only setter in the class that raises a change notification. It
                    // passes an empty property name, after the new colour has been stored and
                    // counted.
                    RaisePropertyChanged("");
                }
            }
        }

        /// <summary>
        /// 该类的属性：是否自定义RGB
        /// </summary>
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set {
                // The flag is stored and counted without any comparison, so assigning the same
                // value again still increments newTaskID.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// 页面加载命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter) {
            //第一次进来打开
            PageCmd.Execute(MB_NormallyPageCmd.OPEN.ToString());
        }

        /// <summary>
        /// 页面加载修改发送数据命令，判断是否可以更改数据
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter) {
            // Commands are always allowed. The parameter alone decides the action.
            return true;
        }

        /// <summary>
        /// 页面加载修改发送数据命令，执行更改数据
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter) {
            // The command name is matched ignoring case. A non-string parameter fails the cast,
            // and an unknown name makes Enum.Parse throw.
            MB_NormallyPageCmd t_pageCmd = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (String)parameter, true);
            switch (t_pageCmd) {
                case MB_NormallyPageCmd.OPEN: {
                        // The thread is initialised only while tPage is null, so reopening the
                        // page reuses it.
                        if (this.tPage == null) {
                            PageThreadInit(30);
                        }
                        // Set undoes the Reset done by CLOSE, letting the page thread run again.
                        this.mre.Set();
                        // PageThread_Proc reads MB_Mode back for byte 2, so this assignment
                        // chooses the mode byte sent from now on, unless MB_Mode is changed again.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        ++newTaskID;
                        // IsEnabled becomes true only after the thread, the mode and the counter
                        // are set.
                        IsEnabled = true;
                        break;
                    }
                case MB_NormallyPageCmd.CLOSE: {
                        //停止页面线程
                        this.mre.Reset();
                        // Closing does not block colour edits on this page, because NormallyColor
                        // ignores IsEnabled.
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// 页面线程回调函数
        /// </summary>
        public override void PageThread_Proc() {//线程回调
            // When conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Bytes 0 and 1 get fixed values. Bytes 3 to 7 of the row are not written and keep
                // their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // The cast keeps only the low 8 bits of MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // NormallyColor is read once per channel, and each read builds a new brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // The index advances only after all bytes of this tick are in place, so they share
                // one row.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                // This keeps the row index between 0 and 511: 511 plus 1 gives 512, which wraps to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
