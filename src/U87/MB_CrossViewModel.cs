/*
 * Connects the page to the cross lighting settings in NavigationViewModel.mixButtom.cross and
 * converts them into a device report. Its properties work directly on that shared structure, and
 * changes bump newTaskID. OPEN creates the page thread once, sets MB_Mode to cross and enables the
 * page, which the colour setter checks; CLOSE disables it. PageThread_Proc writes speed, the
 * custom-colour flag and RGB into the next slot of the active connection's send ring.
 */
using Helpers;
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_CrossViewModel : Helpers.ViewModelBase
    {
        #region 单实例模式

        static MB_CrossViewModel instance = null;
        

        /// <summary>
        /// The instance is made on the first read of Instance; a value set on Instance replaces it
        /// for later callers.
        /// </summary>
        public static MB_CrossViewModel Instance { get { if (instance == null) { instance = new MB_CrossViewModel(); } return instance; } set { instance = value; } }

        #endregion

        #region 属性Get Set 方法


        /// <summary>
        /// Stored through a UInt16 cast, so -1 becomes 65535. newTaskID advances only when the
        /// stored speed changes.
        /// </summary>
        public int CrossSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter returns a new brush every read. The setter acts only while IsEnabled, keeps
        /// R, G and B without alpha, and bumps newTaskID only if a channel differs.
        /// </summary>
        public SolidColorBrush CrossColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r, NavigationViewModel.Instance.mixButtom.cross.g, NavigationViewModel.Instance.mixButtom.cross.b)); }
            set
            {
                if (IsEnabled)
                {
                    if(NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Every write bumps newTaskID, changed or not.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion
        #region 页面公用方法

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load is routed into the OPEN case.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            MB_CrossPageCmd data = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);
            switch (data)
            {
                #region 页面
                case MB_CrossPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null. mre is set here and reset in
                    // CLOSE, marking the active span.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS; newTaskID++; IsEnabled = true;
                    break;
                case MB_CrossPageCmd.CLOSE:
                    mre.Reset(); IsEnabled = false;
                    break;
                #endregion
                default:
                    break;
            }
        }

        #endregion
        #region 页面线程

        public override void PageThread_Proc()
        {
            // While conn_index is -1 there is no active connection, so nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Header bytes 0 to 2, whose third value, 14, is the one that varies by page. Byte
                // 3 is not filled here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 14;
                // Speed is little-endian: 512 (0x0200) gives 0x00 at byte 4 and 0x02 at byte 5.
                // Bytes 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(CrossSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // CrossColor is read once per channel, so three brushes are built from the same
                // stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // The step comes after the slot is filled, and the index wraps at 512, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
