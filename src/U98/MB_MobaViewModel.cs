/*
 * Keeps the settings of one LED effect for a page and turns them into frames for the connected
 * device. The properties read and write the shared NavigationViewModel.Instance.mixButtom.moba
 * record, so every view of that record sees the same values. Each accepted change increments
 * newTaskID. OPEN and CLOSE switch the page between active and inactive. PageThread_Proc packs the
 * speed, the custom flag and the colour into the next row of the current connection's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MB_MobaViewModel : ViewModelBase
    {
        #region 静态成员
        private static MB_MobaViewModel instance = null;
        /// <summary>
        /// The instance is created on the first read. The public setter can replace it, and after
        /// it is set to null the next read creates a new one.
        /// </summary>
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_MobaViewModel();
                return instance;
            }

            set { instance = value; }
        }
        #endregion
        #region 公开成员
        /// <summary>
        /// LED速度属性
        /// </summary>
        public int MobaSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.moba.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464 and -1 as
                    // 65535. newTaskID is incremented only when the incoming value differs from
                    // the stored one.
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// LED颜色属性
        /// </summary>
        public SolidColorBrush MobaColor
        {
            // Builds a new brush from the stored r, g and b on every read. Color.FromRgb fixes
            // alpha at 255, and changing the returned brush does not change the record.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b)); }
            set
            {
                // While the page is closed, IsEnabled is false and a colour written from the view
                // is dropped, so the record keeps its last colour.
                if (IsEnabled)
                {
                    // The channels are written and newTaskID is incremented only if at least one
                    // of R, G or B differs. The brush's alpha is never compared or stored.
                    if (NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R || NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G || NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB; }
            // Unlike speed and colour, this setter has no equality check, so assigning the current
            // value still increments newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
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
            // The parse ignores case, so "open" and "Close" both match. A string that names no
            // member throws ArgumentException, and a non-string parameter fails the cast.
            switch ((MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), (String)parameter, true))
            {
                case MB_MobaPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so a second OPEN reuses
                    // the existing page thread. mre is then set, and CLOSE resets it again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Records MOBA as the current mode in the shared navigation model and
                    // increments newTaskID before the colour setter is enabled.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_MobaPageCmd.CLOSE:
                    // After CLOSE, MobaColor drops writes, but MobaSpeed and IsCustomRGB still
                    // update the record.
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
            // With conn_index at -1 nothing is queued. Otherwise the frame is written into row
            // writeAddr of that connection's sendBuf, with bytes 0 to 2 holding MASTER_PROC, MB
            // and the MOBA constant.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.MOBA;
                //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)MobaSpeed;
                // The speed is stored little-endian across bytes 4 and 5. For example, 300
                // (0x012C) puts 0x2C in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MobaSpeed >> 8);

                // Byte 8 is the custom flag and bytes 9 to 11 are R, G and B. Bytes 3, 6 and 7 are
                // not written here, so they keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;
                // The row index moves only after the whole row is filled, and it wraps at 512, so
                // 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
