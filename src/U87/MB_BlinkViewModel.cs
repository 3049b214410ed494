/*
 * Connects the page to the blink lighting settings stored in NavigationViewModel.mixButtom.blink
 * and packs them into a device report. The properties read and write that shared structure
 * directly, so the page holds no copy, and a change bumps newTaskID. OPEN starts the page thread
 * if needed, switches MB_Mode to blink and sets IsEnabled, which the colour setter requires; CLOSE
 * clears it. PageThread_Proc writes direction, speed, the custom-colour flag and RGB into the next
 * slot of the active connection's send ring.
 */
using Helpers;
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_BlinkViewModel : Helpers.ViewModelBase
    {
        #region 单实例模式

        static MB_BlinkViewModel instance = null;
        

        /// <summary>
        /// Built lazily on the first read of Instance. Assigning through the setter swaps the
        /// instance for every later caller.
        /// </summary>
        public static MB_BlinkViewModel Instance { get { if (instance == null) { instance = new MB_BlinkViewModel(); } return instance; } set { instance = value; } }

        #endregion

        #region 属性Get Set 方法


        /// <summary>
        /// Stored as UInt16, so values outside 0 to 65535 wrap (70000 becomes 4464). newTaskID
        /// moves only when the stored value differs from the incoming one.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter builds a fresh brush from the stored bytes on each read. The setter keeps R,
        /// G and B, drops alpha, and ignores writes while IsEnabled is false, such as updates
        /// arriving after CLOSE.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r, NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b)); }
            set
            {
                if (IsEnabled)
                {
                    if(NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike BlinkSpeed and BlinkColor, this setter and Dir's bump newTaskID even when the
        /// value does not change.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                newTaskID++;
            }
        }

        #endregion
        #region 页面公用方法

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the same OPEN path as an explicit command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            MB_BlinkPageCmd data = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);
            switch (data)
            {
                #region 页面
                case MB_BlinkPageCmd.OPEN:
                    // The thread is created once; mre is set here and reset by CLOSE, marking the
                    // page's active period.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;newTaskID++; IsEnabled = true;
                    break;
                case MB_BlinkPageCmd.CLOSE:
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
            // Nothing is queued while conn_index is -1, that is, with no active connection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are the report header. Its third byte, 18, is the one that changes
                // from page to page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;
                // Only this page fills byte 3, with Dir.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed goes low byte first: 300 (0x012C) puts 0x2C at byte 4 and 0x01 at byte 5.
                // Bytes 6 and 7 are left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each colour byte reads BlinkColor again, so three brushes are built from the
                // same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Advancing after the slot is filled; the index wraps at 512, so 511 steps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
