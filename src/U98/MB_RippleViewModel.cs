/*
 * Keeps the speed, colour and custom flag of a ripple LED effect and turns them into device
 * frames. The properties are views of the shared NavigationViewModel.Instance.mixButtom.ripple
 * record, and each accepted change increments newTaskID. OPEN starts or resumes the page and
 * records RIPPLE as the mode, and CLOSE disables colour edits. PageThread_Proc fills one row of
 * the active connection's send buffer from the current values.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MB_RippleViewModel : ViewModelBase
    {
        #region 静态成员
        private static MB_RippleViewModel instance = null;
        /// <summary>
        /// The instance is created on the first read. The setter can replace it, and setting it to
        /// null makes the next read create a new one.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RippleViewModel();
                return instance;
            }

            set { instance = value; }
        }
        #endregion
        #region 公开成员
        /// <summary>
        /// LED速度属性
        /// </summary>
        public int RippleSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    // The cast to UInt16 keeps the low 16 bits, so 70000 is stored as 4464.
                    // newTaskID is incremented only when the value differs from the stored speed.
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// LED颜色属性
        /// </summary>
        public SolidColorBrush RippleColor
        {
            // Returns a fresh opaque brush on each read, built from the stored r, g and b. Changes
            // to that brush do not flow back to the record.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b)); }
            set
            {
                // While IsEnabled is false, that is after CLOSE or before the first OPEN, colour
                // writes are dropped.
                if (IsEnabled)
                {
                    // The channels are copied and newTaskID is incremented only if R, G or B
                    // differs. The alpha of the incoming brush plays no part.
                    if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB; }
            // This setter always increments newTaskID, even when the flag is unchanged.
            set
            {
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region 页面加载/关闭处理函数
        //========================================================
        // 函数：LoadedCmd_Execute(object parameter)
        // 功能：用户界面加载完成后，发送打开命令，函数立即返回
        //========================================================
        public override void LoadedCmd_Execute(object parameter)
        {
            //发命令
            PageCmd.Execute("OPEN");
        }
        #endregion
        #region 界面命令处理函数
        //==========================================================
        // 函数: PageCmd_CanExecute(object parameter)
        // 功能：命令处理准备函数
        //==========================================================
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        //==========================================================
        // 函数: PageCmd_Execute(object parameter)
        // 功能：命令处理函数
        //==========================================================
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A name outside the enum throws ArgumentException, and a
            // parameter that is not a string throws InvalidCastException.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (String)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The page thread is created by PageThreadInit(30) only when tPage is null.
                    // Each OPEN sets mre, and CLOSE resets it.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // The mode is recorded here, and this page's frame carries the same RIPPLE
                    // constant in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    // newTaskID is incremented before IsEnabled is set, so colour writes are
                    // accepted only after this point.
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_RipplePageCmd.CLOSE:
                    // After CLOSE, the colour setter ignores writes, but the speed and custom flag
                    // can still be changed.
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }
        #endregion
        /// <summary>
        /// 界面线程处理
        /// </summary>
        public override void PageThread_Proc()
        {
            // With conn_index at -1 there is no device to write to, so nothing is queued. Bytes 0
            // and 1 of the row carry MASTER_PROC and MB.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                // Byte 2 is the fixed ripple constant, not the shared mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.RIPPLE;
                // The speed is written little-endian. For example, 258 (0x0102) puts 0x02 in byte
                // 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);

                // Bytes 9 to 11 are R, G and B, and bytes 3, 6 and 7 keep what the row held. Each
                // channel read builds a new brush from the record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;
                // The custom flag goes into byte 8 after the colour bytes. This order is harmless
                // because the row is not released until writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // writeAddr moves to the next row only now and wraps modulo 512, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
