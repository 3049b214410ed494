/*
 * Backs the wind page of the MC65 space-bar mixed mode. Speed, direction and color are
 * pass-through views of NavigationViewModel.Instance.mixButtom.wind, and changes increment
 * newTaskID. OPEN lazily starts the page thread, calls Set on mre, switches MB_Mode to WIND and
 * enables the page. CLOSE resets mre and disables it. PageThread_Proc converts the current wind
 * settings into one row of the selected connection's send buffer and advances its wrapping write
 * index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

/// <summary>
/// 闪电侠键盘 MC65空格键混合模式 页面 - 风
/// </summary>
namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public class MB_WindViewModel : ViewModelBase
    {
        /// <summary>
        /// Single shared view model. Created on demand and replaceable through the Instance setter.
        /// </summary>
        private static MB_WindViewModel _Instance;

        /// <summary>
        /// 单实例的实现入口
        /// </summary>
        public static MB_WindViewModel Instance
        {
            // The first read constructs the object. Later reads return the same one until it is
            // replaced.
            get
            {
                // 尚未创建实例
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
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
        public int WindSpeed
        {
            get { return (int)NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                // Equal values leave the settings and newTaskID untouched. Other values are
                // truncated to 16 bits, so 65535 stays 65535 while 65536 becomes 0.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public byte Dir
        {
            // Raw direction byte read from and written to the wind settings, later sent in byte 3.
            get { return NavigationViewModel.Instance.mixButtom.wind.dir; }
            set
            {
                // Stored without comparison, so each assignment, even a repeated one, increments
                // newTaskID.
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush WindColor
        {
            // Each get returns a new opaque brush built from the wind r, g and b bytes.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r,
                NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b)); }
            set
            {
                // Color changes are accepted only between OPEN and CLOSE. Otherwise they are
                // dropped.
                if (IsEnabled)
                {
                    // Only RGB is compared. An identical color does not increment newTaskID.
                    if ((NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {            
            // Loading delegates to PageCmd with the OPEN name, so it shares the command path
            // below.
            PageCmd.Execute(MB_WindPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        // 动作处理 -------------------------------------------------------------

        public override void PageCmd_Execute(object parameter)
        {
            // Throws on a null, non-string or unknown parameter. Matching ignores case.
            MB_WindPageCmd cmd_parm = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (cmd_parm)
            {
                case MB_WindPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, that is, on the first OPEN for
                    // this instance.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;   //风
                    newTaskID++;
                    // Enabled after MB_Mode and newTaskID are updated, so color writes start only
                    // once wind mode has been selected.
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:                    
                    // CLOSE neither discards the thread nor clears the stored wind settings.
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
            // A conn_index of -1 leaves the send buffer untouched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // Byte 2 mirrors mixButtom.mode at the moment this row is built.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    NavigationViewModel.Instance.mixButtom.mode;
                // Direction goes to byte 3, the same column the stream page uses for its
                // direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed is split across bytes 4 and 5, low byte first. For example, 255 gives 0xFF
                // and 0x00, and 256 gives 0x00 and 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed>>8);
                // WindColor is rebuilt from the stored bytes for each of the three channel reads.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
                // The index moves only after the whole row is written, and the modulo sends it
                // from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
