/*
 * Holds the Ripple lighting settings of the M64F keyboard and streams them to the connected
 * device. Speed, the custom-RGB flag and the colour are read from and written to the ripple block
 * of NavigationViewModel.Instance.mixButtom, and changes increment newTaskID. The OPEN command
 * initialises the page thread once, releases it with mre, sets MB_Mode to RIPPLE and enables
 * colour edits. CLOSE reverses the last two steps. Each page-thread run copies the current values
 * into one row of the connected device's send buffer and then advances the buffer's write index.
 */
using System;
using System.Windows.Media;

using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M64F {
    /// <summary>
    /// 该类的说明：RippleViewModel页面逻辑对象类
    /// </summary>
    public class MB_RippleViewModel : ViewModelBase {
        //单件类实例化
        static MB_RippleViewModel _Instace = null;
        /// <summary>
        /// 该类的属性：唯一实例对象，单体模式类
        /// </summary>
        public static MB_RippleViewModel Instance {
            // This lets the shared instance be replaced. Setting it to null makes the next get
            // build a new one.
            set {
                _Instace = value;
            }
            get {
                // A new instance is made on the first read only.
                if (_Instace == null) {
                    _Instace = new MB_RippleViewModel();
                }
                return _Instace;
            }
        }

        /// <summary>
        /// 该类的属性：速度
        /// </summary>
        public int RippleSpeed {
            get {
                // speed1 is 16 bits wide, so the returned value falls between 0 and 65535.
                return (int)NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set {
                // Equal values are skipped, so assigning 500 over a stored 500 does not increment
                // newTaskID.
                if(NavigationViewModel.Instance.mixButtom.ripple.speed1 != value) {
                    // The cast keeps the low 16 bits in the default unchecked context, so 65536 is
                    // stored as 0.
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// 该类的属性：是否自定义RGB
        /// </summary>
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }
            set {
                // There is no equality check, so re-setting the same flag still counts as a
                // change.
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// 该类的属性：颜色
        /// </summary>
        public SolidColorBrush RippleColor {
            get {
                // Each read constructs a new brush from the stored channels. Changing that brush
                // does not alter the stored colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b));
            }
            set {
                // New colours are ignored while the page is not enabled. OPEN enables it and CLOSE
                // disables it.
                if(IsEnabled == true) {
                    // A difference in any one channel stores all three channels and increments
                    // newTaskID once.
                    if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B) {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        /// <summary>
        /// 页面加载命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter) {
            //第一次进来打开
            PageCmd.Execute(MB_RipplePageCmd.OPEN.ToString());
        }

        /// <summary>
        /// 页面加载修改发送数据命令，判断是否可以更改数据
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter) {
            // Commands are never refused. The parameter alone selects the action.
            return true;
        }

        /// <summary>
        /// 页面加载修改发送数据命令，执行更改数据
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter) {
            // The parameter is matched ignoring case against MB_RipplePageCmd. A non-string
            // parameter fails the cast, and an unknown name makes Enum.Parse throw.
            MB_RipplePageCmd t_pageCmd = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (String)parameter, true);
            switch (t_pageCmd) {
                case MB_RipplePageCmd.OPEN: {
                        // The thread is initialised only while tPage is null, so repeated OPENs do
                        // not start it again.
                        if (this.tPage == null) {
                            PageThreadInit(30);
                        }
                        // Set reverses the Reset issued by CLOSE, so the page thread continues.
                        this.mre.Set();
                        // MB_Mode switches to RIPPLE, and the following increment counts the
                        // switch.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                        ++newTaskID;
                        // Colour edits are enabled last, once the thread and mode are ready.
                        IsEnabled = true;
                        break;
                    }
                case MB_RipplePageCmd.CLOSE: {
                        //停止页面线程
                        this.mre.Reset();
                        // RippleColor now ignores assignments until the next OPEN, although speed
                        // and the flag still change.
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// 页面线程回调函数
        /// </summary>
        public override void PageThread_Proc() {//线程回调
            // When conn_index is -1, the tick writes nothing and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Bytes 0 and 1 get fixed values. Bytes 3, 6 and 7 of this row are not written and
                // keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from mixButtom.mode, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed is split little-endian: 1000 (0x03E8) writes 0xE8 to byte 4 and 0x03 to
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);
                // RippleColor is evaluated once per channel, so three brushes are built on each
                // tick.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;
                // Byte 8 is written after the colour bytes, which is harmless because writeAddr
                // has not moved yet and every field still lands in the same row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Advancing only after all fields are written keeps this tick's values together in
                // one row.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                // The index wraps to stay within 0 to 511: 511 plus 1 gives 512, which becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
