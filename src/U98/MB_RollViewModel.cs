/*
 * Keeps the speed, direction, colour and custom flag of a roll LED effect and queues them as
 * device frames. The properties read and write the shared
 * NavigationViewModel.Instance.mixButtom.roll record, and each accepted change increments
 * newTaskID. OPEN records ROLL as the current mode and enables the page, and CLOSE disables colour
 * edits. PageThread_Proc is the only writer of frames here, and it fills one row of the active
 * connection's send buffer, including the direction in byte 3.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Page view model for the roll effect. Its colour, speed, custom flag and direction come
    /// from mixButtom.roll.
    /// </summary>
    public class MB_RollViewModel : ViewModelBase
    {
        #region 静态成员
        private static MB_RollViewModel instance = null;
        /// <summary>
        /// The instance is created lazily on the first read. The public setter can replace it, and
        /// setting null causes a new instance to be created on the next read.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RollViewModel();
                return instance;
            }

            set { instance = value; }
        }
        #endregion
        #region 公开成员
        public Byte IsCustomRGB
        {
            // Returns the custom flag stored in the roll record.
            get { return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB; }
            // The flag is stored and newTaskID is incremented on every assignment, with no check
            // for an unchanged value.
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// 流速属性
        /// </summary>
        public int RollSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    // Only the low 16 bits survive the cast, so -1 is stored as 65535 and 65536 as
                    // 0. newTaskID is incremented only when the value differs.
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 水面流动/水面喷发方向属性
        /// </summary>
        public Byte Dir
        {
            // Direction is read from and written to the roll's own record.
            get { return NavigationViewModel.Instance.mixButtom.roll.dir; }
            // Like IsCustomRGB, the direction setter has no equality check, so every assignment
            // increments newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// LED颜色属性
        /// </summary>
        public SolidColorBrush RollColor
        {
            // A new opaque brush is built from the stored channels on each read. Altering it does
            // not alter the record.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r, NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b)); }
            set
            {
                // Colour writes are accepted only while the page is enabled, that is between OPEN
                // and CLOSE.
                if (IsEnabled)
                {
                    // The record changes and newTaskID is incremented only when at least one of R,
                    // G or B differs. Alpha is neither compared nor stored.
                    if (NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R || NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G || NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        newTaskID++;
                    }
                }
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
            // Case is ignored when matching the name. An unknown name throws ArgumentException,
            // and a parameter that is not a string fails the cast.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (String)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so reopening the page
                    // reuses the existing setup. mre is then set.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // The mode recorded for this page is ROLL, and the frame carries ROLL in
                    // byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    // newTaskID is incremented before the page is enabled, and RollColor accepts
                    // writes from here on.
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_RollPageCmd.CLOSE:
                    // Resets mre and clears IsEnabled. Speed, direction and the custom flag stay
                    // writable after CLOSE.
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
            // Nothing is queued while conn_index is -1. Otherwise row writeAddr gets MASTER_PROC,
            // MB and the ROLL constant in bytes 0 to 2.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.ROLL;
                // Byte 3 carries the roll direction read from the record. This is the only frame
                // shown here that fills this byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // The speed is stored low byte first. For example, 500 (0x01F4) gives 0xF4 in byte
                // 4 and 0x01 in byte 5, while bytes 6 and 7 stay as the row held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);

                // Bytes 9 to 11 are R, G and B. Each read builds a fresh brush from the roll
                // record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;
                // The custom flag fills byte 8 after the colour bytes. The write order does not
                // matter because the index has not moved yet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The row index advances only after every byte is written, and it wraps at 512, so
                // 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
