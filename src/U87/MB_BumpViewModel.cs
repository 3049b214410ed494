/*
 * Connects the page to the bump lighting settings kept in NavigationViewModel.mixButtom.bump and
 * packs them into a report for the device. The properties read and write that shared structure
 * with no local copy, and changes bump newTaskID. OPEN starts the page thread once, sets MB_Mode
 * to bump and enables the page, which gates colour changes; CLOSE turns that off. PageThread_Proc
 * puts speed, the custom-colour flag and RGB into the next slot of the active connection's send
 * ring.
 */
using Helpers;
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_BumpViewModel : Helpers.ViewModelBase
    {
        #region 单实例模式

        static MB_BumpViewModel instance = null;
        

        /// <summary>
        /// Instantiated on the first read of Instance; assigning Instance replaces the object for
        /// every later reader.
        /// </summary>
        public static MB_BumpViewModel Instance { get { if (instance == null) { instance = new MB_BumpViewModel(); } return instance; } set { instance = value; } }

        #endregion

        #region 属性Get Set 方法


        /// <summary>
        /// Cast to UInt16 when stored, so 65537 becomes 1. newTaskID is bumped only when the stored
        /// speed differs.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each get creates a new brush from the stored bytes. A set is ignored unless IsEnabled;
        /// it copies R, G and B, drops alpha, and counts a change only if a channel differs.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r, NavigationViewModel.Instance.mixButtom.bump.g, NavigationViewModel.Instance.mixButtom.bump.b)); }
            set
            {
                if (IsEnabled)
                {
                    if(NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// The setter always bumps newTaskID, even for the same value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion
        #region 页面公用方法

        public override void LoadedCmd_Execute(object parameter)
        {
            // The loaded event reuses the OPEN branch.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            MB_BumpPageCmd data = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true);
            switch (data)
            {
                #region 页面
                case MB_BumpPageCmd.OPEN:
                    // The thread is created only when tPage is still null. mre is set here and
                    // reset in CLOSE.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP; newTaskID++; IsEnabled = true;
                    break;
                case MB_BumpPageCmd.CLOSE:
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
            // No report is queued while conn_index is -1, meaning no connection is active.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Bytes 0 to 2 form the header; the third, 15, is the per-page value. Byte 3 is
                // not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 15;
                // Speed is stored low byte first: 258 (0x0102) gives 0x02 at byte 4 and 0x01 at
                // byte 5. Bytes 6 and 7 are not set.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BumpSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BumpColor is evaluated per channel, creating a fresh brush each time from the
                // same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // The index moves only after the slot is written; it wraps at 512, so 511 steps to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
