/*
 * Backs the star page of the MC65 space-bar mixed mode by binding speed, star count and color to
 * NavigationViewModel.Instance.mixButtom.star, with no local copy. Speed is kept in speed1 and the
 * star count in speed2. Each change that takes effect increments newTaskID. OPEN starts the page
 * thread on first use, calls Set on mre, sets MB_Mode to STAR and then enables the page. CLOSE
 * resets mre and disables it. PageThread_Proc writes one row of the selected device's send buffer
 * per call.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

/// <summary>
/// 闪电侠键盘 MC65空格键混合模式 页面 - 星空
/// </summary>
namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public class MB_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the shared instance. It stays null until Instance is first read or assigned.
        /// </summary>
        private static MB_StarViewModel _Instance;

        /// <summary>
        /// 单实例的实现入口
        /// </summary>
        public static MB_StarViewModel Instance
        {
            // Lazy creation on first access. Afterwards, the same object is returned until someone
            // assigns Instance.
            get
            {
                // 尚未创建实例
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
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
        public int StarSpeed
        {
            get { return (int)NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                // An unchanged speed is ignored. Otherwise the value is truncated to 16 bits, so
                // 70000 becomes 4464 (70000 - 65536).
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 星星个数
        /// </summary>
        public int StarCnt
        {
            // The star count is kept in the second speed field of the star settings, not in a
            // field of its own.
            get { return (int)NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                // Same guard and 16-bit truncation as StarSpeed. Assigning the current count does
                // not increment newTaskID.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush StarColor
        {
            // Each read wraps the current r, g and b bytes in a new opaque brush, so the brush
            // returned is never the one that was assigned.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r,
                NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b)); }
            set
            {
                // Color writes take effect only while the page is open. Assignments that arrive
                // after CLOSE are silently discarded.
                if (IsEnabled)
                {
                    // Alpha is not compared, and a change in any single channel is enough to store
                    // all three channels.
                    if ((NavigationViewModel.Instance.mixButtom.star.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.star.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.star.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {           
            // Sends OPEN through PageCmd, so loading the page follows exactly the same steps as
            // opening it by command.
            PageCmd.Execute(MB_StarPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true; 
        }

        // 动作处理 -------------------------------------------------------------

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse: "Close" and "CLOSE" both match. Strings that parse to
            // neither OPEN nor CLOSE fall through the switch without effect.
            MB_StarPageCmd cmd_parm = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cmd_parm)
            {
                case MB_StarPageCmd.OPEN:
                    // Guarding on tPage means repeated OPEN commands never start a second page
                    // thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR; //星空
                    newTaskID++;
                    // Enabling comes after MB_Mode is switched, so the color setter starts
                    // accepting writes only once the star mode is selected.
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    // The thread object and the stored star settings survive a CLOSE and are
                    // reused by the next OPEN.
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
            // Nothing is queued while conn_index is -1, and the write position is left unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Unlike the rotation and wave pages, byte 2 here copies mixButtom.mode instead of
                // a literal, so it follows whatever mode value is stored at send time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    NavigationViewModel.Instance.mixButtom.mode;   
                // Bytes 4 and 5 carry the speed, low byte first. For example, a speed of 513
                // (0x0201) gives 0x01 and then 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Bytes 6 and 7 carry the star count in the same little-endian order. For example,
                // a count of 20 gives 20 in byte 6 and 0 in byte 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
                // StarColor is evaluated once per channel, each time building a new brush from the
                // stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
                // Advancing after the writes keeps all of this call's bytes in one row. Taking the
                // result modulo 512 turns 512 into 0, so the buffer is reused from its start.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
