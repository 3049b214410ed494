/*
 * Backs the stream page of the MC65 space-bar mixed mode, exposing speed, direction, the
 * custom-RGB flag and color as views onto NavigationViewModel.Instance.mixButtom.stream. Setters
 * write through to that shared object and increment newTaskID, some of them only when the value
 * actually changes. The OPEN and CLOSE commands gate the page thread through mre and toggle
 * IsEnabled, which in turn gates color edits. PageThread_Proc serialises the stream settings into
 * the next row of the selected connection's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

/// <summary>
/// 闪电侠键盘 MC65空格键混合模式 页面 - 流光
/// </summary>
namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public class MB_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on demand by the Instance getter or assigned through its
        /// setter.
        /// </summary>
        private static MB_StreamViewModel _Instance;

        /// <summary>
        /// 单实例的实现入口
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            // First access constructs the view model. Every later access returns the cached
            // object.
            get
            {
                // 尚未创建实例
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        } 

        /// <summary>
        /// 速度
        /// </summary>
        public int StreamSpeed
        {
            get { return (int)NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set
            {
                // Same-value writes are skipped. Stored values keep only the low 16 bits, so 65536
                // is stored as 0.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public byte Dir
        {
            // Direction is passed through as a raw byte. Any value from 0 to 255 is stored and
            // later sent unchanged in byte 3.
            get { return NavigationViewModel.Instance.mixButtom.stream.dir; }
            set
            {               
                // There is no change check here, so every assignment increments newTaskID,
                // including repeats of the current direction.
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 是否使用自定义RGB
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB; }
            set
            {
                // Written without comparison, so even an identical flag increments newTaskID.
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush StreamColor
        {
            // Returns a newly built, fully opaque brush from the stored channel bytes on every
            // get.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r,
                NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b)); }
            set
            {
                // Ignored entirely while IsEnabled is false, which is the case before the first
                // OPEN and after CLOSE.
                if (IsEnabled)
                {
                    // The three channels are compared one by one. A brush matching on all of R, G
                    // and B leaves both the settings and newTaskID untouched.
                    if ((NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {           
            // Reuses the command handler, so the work done on load is the same as for an OPEN
            // command.
            PageCmd.Execute(MB_StreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        // 动作处理 -------------------------------------------------------------

        public override void PageCmd_Execute(object parameter)
        {
            // Throws if parameter is not a string or names no member of MB_StreamPageCmd. Matching
            // ignores case.
            MB_StreamPageCmd cmd_parm = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (cmd_parm)
            {
                case MB_StreamPageCmd.OPEN:
                    // tPage stays set after the first OPEN, so later opens only call Set on mre
                    // and do not call PageThreadInit again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;    //流光
                    newTaskID++;
                    // Set last, after the mode has been switched to STREAM and newTaskID has been
                    // incremented.
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:                    
                    // Only mre and IsEnabled change. Stored settings and the thread remain in
                    // place for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// 键盘页面工作周期任务
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1 there is no selected connection to index, so the method
            // returns without writing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // Byte 2 copies mixButtom.mode as it stands when the row is built.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    NavigationViewModel.Instance.mixButtom.mode;  
                // Byte 3 carries the direction, which is a field that the rotation and wave pages
                // do not write.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // The columns are written out of numeric order, but each target column is fixed by
                // the second index, so the order of these statements does not change the row's
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                // Byte 8 is the custom-RGB flag, sent as the raw byte that was stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Speed is split little-endian. For example, 1000 (0x03E8) puts 0xE8 in byte 4 and
                // 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The increment comes after every field is placed, so all of them share one row.
                // The modulo makes row 511 wrap to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
