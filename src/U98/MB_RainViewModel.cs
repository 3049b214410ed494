/*
 * Keeps the speed, colour and custom flag of a rain LED effect and queues them as device frames.
 * The properties wrap the shared NavigationViewModel.Instance.mixButtom.rain record, so other
 * views of it see the same values, and accepted changes increment newTaskID. OPEN records RAIN as
 * the current mode and enables the page, and CLOSE disables it. PageThread_Proc writes the values
 * into the next row of the active connection's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MB_RainViewModel : ViewModelBase
    {
        #region 静态成员
        private static MB_RainViewModel instance = null;
        /// <summary>
        /// The instance is created on first access. The setter may replace it, and a null value
        /// leads to a new instance on the next read.
        /// </summary>
        public static MB_RainViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RainViewModel();
                return instance;
            }

            set { instance = value; }
        }
        #endregion
        #region 公开成员
        /// <summary>
        /// LED速度属性
        /// </summary>
        public int RainSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    // speed1 is 16 bits wide, so the cast drops higher bits: 65536 becomes 0 and
                    // -1 becomes 65535. newTaskID moves only when the value differs from the
                    // stored one.
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// LED颜色属性
        /// </summary>
        public SolidColorBrush RainColor
        {
            // A new brush is built on every read from the stored channels, always with alpha 255.
            // Editing the returned brush leaves the record as it is.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b)); }
            set
            {
                // A colour written while the page is closed is ignored, so the record keeps its
                // previous colour.
                if (IsEnabled)
                {
                    // The record is changed and newTaskID is incremented only when at least one of
                    // R, G or B differs. Alpha is not compared or kept.
                    if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB; }
            // There is no equality check here, so writing the same flag again still increments
            // newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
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
            // The parameter must be a string naming an enum member, in any case. Otherwise the
            // cast or Enum.Parse throws.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (String)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null. Every OPEN sets mre, which
                    // CLOSE resets.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Marks RAIN as the current mode in the navigation model, increments
                    // newTaskID, and then enables colour edits.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_RainPageCmd.CLOSE:
                    // Once IsEnabled is false, RainColor drops writes, while speed and the custom
                    // flag can still change.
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
            // A conn_index of -1 stops the frame from being written. Otherwise bytes 0 to 2 of row
            // writeAddr get MASTER_PROC, MB and the RAIN constant.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.RAIN;
                // The speed is split low byte first. For example, 1000 (0x03E8) puts 0xE8 in byte
                // 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);

                // Byte 8 holds the custom flag and bytes 9 to 11 hold R, G and B. Bytes 3, 6 and 7
                // keep the row's earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;
                // The row is filled before the index moves on. The index wraps at 512, so it
                // cycles through rows 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
