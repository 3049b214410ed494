/*
 * Backs the rotation page of the MC65 space-bar mixed mode. Its properties read and write the
 * rotation fields of NavigationViewModel.Instance.mixButtom directly, so this object keeps no copy
 * of the settings, and each effective change increments newTaskID. An OPEN command starts the page
 * thread once, calls Set on mre, switches MB_Mode to ROTATION and only then sets IsEnabled. CLOSE
 * resets mre and clears IsEnabled. Each time PageThread_Proc runs, it packs the current settings
 * into one row of the selected device's send buffer and then advances the write position.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


/// <summary>
/// 闪电侠键盘 MC65空格键混合模式 页面 - 旋转
/// </summary>
namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public class MB_RotationViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled lazily by the Instance getter. The setter can replace it, and the getter then
        /// hands out the replacement.
        /// </summary>
        private static MB_RotationViewModel _Instance;

        /// <summary>
        /// 单实例的实现入口
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            // Creates the object on the first read, so every later read returns that same object
            // until the setter swaps it.
            get
            {
                // 尚未创建实例
                if (_Instance == null)
                {
                    _Instance = new MB_RotationViewModel();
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
        public int RotationSpeed
        {
            // Reads speed1 straight from the shared settings, so a change made elsewhere to
            // mixButtom.rotation shows up on the next read.
            get { return (int)NavigationViewModel.Instance.mixButtom.rotation.speed1; }
            set
            {
                // Comparing first means that assigning the current speed again leaves newTaskID
                // alone. The cast below keeps only the low 16 bits, so 65537 is stored as 1 and -1
                // as 65535.
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush RotationColor
        {
            // Builds a new brush from the stored r, g and b bytes on each read. Color.FromRgb sets
            // alpha to 255, so the result is always opaque.
            get { return new System.Windows.Media.SolidColorBrush (System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r,
                NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b)); }
            set
            {
                // While the page is closed (IsEnabled is false), the assignment is dropped and the
                // stored color stays as it was. While it is open, a null brush throws when
                // value.Color is read.
                if (IsEnabled)
                {
                    // Only R, G and B are compared, so a brush that differs only in alpha changes
                    // nothing and does not touch newTaskID.
                    if( (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R)||
                        (NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G)||
                        (NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B) )
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// 是否使用自定义RGB
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB; }
            set
            {
                // Unlike the speed and color setters, this one increments newTaskID even when the
                // same value is written again.
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {            
            // Page loading uses the same PageCmd path as an explicit OPEN, passing the enum name
            // as the string that PageCmd_Execute parses.
            PageCmd.Execute(MB_RotationPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        // 动作处理 -------------------------------------------------------------

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also works. A null string, an unknown name or a
            // non-string parameter throws before the switch is reached.
            MB_RotationPageCmd cmd_parm = (MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true);
            switch (cmd_parm)
            {
                case MB_RotationPageCmd.OPEN:
                    // The page thread is created only once. After a CLOSE, tPage is kept, and a
                    // later OPEN only calls Set on mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;   //旋转
                    newTaskID++;
                    // IsEnabled is set last, so RotationColor writes stay ignored until the mode
                    // switch and the newTaskID increment above are done.
                    IsEnabled = true;
                    break;
                case MB_RotationPageCmd.CLOSE:                    
                    // CLOSE leaves the thread and the stored settings in place. It only resets mre
                    // and blocks further color writes.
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
            // A conn_index of -1 means no entry of fastConnList is selected, so the call writes
            // nothing and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every write indexes the row at the current writeAddr, so all bytes of one call
                // land in the same row of data. Byte 2 gets the literal 17 on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)17;   //旋转
                // Speed goes out little-endian across bytes 4 and 5. For example, a speed of 300
                // (0x012C) gives 0x2C in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed>>8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads builds a fresh brush from the r, g and b fields as
                // they stand at that moment.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // The position advances only after the row is filled. The modulo wraps it from 511
                // back to 0, so the 512 rows are reused in turn.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
