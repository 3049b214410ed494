/*
 * Backs the wave page of the MC65 space-bar mixed mode. Speed, color and the custom-RGB flag live
 * in NavigationViewModel.Instance.mixButtom.wave and are read and written there directly. Changes
 * are signalled by incrementing newTaskID. OPEN creates the page thread if it is missing, calls
 * Set on mre, selects WAVE in MB_Mode and enables color edits. CLOSE reverses only mre and
 * IsEnabled. PageThread_Proc emits one buffer row per call with a fixed literal in byte 2.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


/// <summary>
/// 闪电侠键盘 MC65空格键混合模式 页面 - 波浪
/// </summary>
namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public class MB_WaveViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached singleton reference. It is null until the getter builds it or the setter assigns
        /// one.
        /// </summary>
        private static MB_WaveViewModel _Instance;

        /// <summary>
        /// 单实例的实现入口
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            // Builds the view model on the first get and then keeps returning it.
            get
            {
                // 尚未创建实例
                if (_Instance == null)
                {
                    _Instance = new MB_WaveViewModel();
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
        public int WaveSpeed
        {
            get { return (int)NavigationViewModel.Instance.mixButtom.wave.speed1; }
            set
            {
                // Skips assignments that match the stored speed. Others are cast to UInt16, so
                // 65540 is stored as 4.
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush WaveColor
        {
            // Assembles an opaque brush from the wave r, g and b bytes each time it is read.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r,
                NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b)); }
            set
            {
                // When the page is not enabled, incoming colors are not stored.
                if (IsEnabled)
                {
                    // Any single differing channel triggers a store of all three channels and one
                    // newTaskID increment.
                    if ((NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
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
            get { return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB; }
            set
            {
                // Stores the flag and increments newTaskID whether or not the value changed.
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {            
            // Loading dispatches OPEN by name through PageCmd, so the handler below does all the
            // work.
            PageCmd.Execute(MB_WavePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        // 动作处理 -------------------------------------------------------------

        public override void PageCmd_Execute(object parameter)
        {
            // A null, non-string or unrecognised parameter throws here. Parsing is
            // case-insensitive.
            MB_WavePageCmd cmd_parm = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (cmd_parm)
            {
                case MB_WavePageCmd.OPEN:
                    // Creates the page thread only when none exists yet. Subsequent opens reuse
                    // it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;  //波浪
                    newTaskID++;
                    // Enabling only after the mode and newTaskID updates keeps color edits blocked
                    // until the wave mode has been selected.
                    IsEnabled = true;
                    break;
                case MB_WavePageCmd.CLOSE:                    
                    // CLOSE keeps tPage and all wave settings, and only resets mre and disables
                    // color edits.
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
            // No row is written and writeAddr stays put while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // Byte 2 is set from the literal 10 on this page, not from mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)10;  //波浪
                // Little-endian split of the speed. For example, 256 (0x0100) yields 0 in byte 4
                // and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed>>8);
                // The custom-RGB flag goes to byte 8, the same column that the rotation page uses
                // for its flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read rebuilds WaveColor from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // Advancing last keeps this call's bytes in one row, and the modulo wraps 512 to
                // 0, so the rows form a ring of 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
