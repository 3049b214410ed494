/*
 * Backs the breath lighting page. Its speed, color and custom-color flag read and write the breath
 * entry of NavigationViewModel.Instance.mixCircle, so anything else reading that shared object
 * sees the same values. Opening the page starts the page thread if needed, releases it through
 * mre, selects the breath mode and bumps newTaskID; closing resets mre and disables the page.
 * PageThread_Proc packs the current settings into the current row of the connected device's send
 * buffer and then moves on to the next row.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Web;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_BreathViewModel : ViewModelBase
    {
        static MC_BreathViewModel instance;
        /// <summary>
        /// Created on first read; the setter can swap in another instance, and later reads return
        /// that one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BreathViewModel();
                }
                return MC_BreathViewModel.instance;
            }
            set
            {
                MC_BreathViewModel.instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort, so the int is truncated on write: 70000 becomes 4464 and -1 becomes
        /// 65535. Only a different value bumps newTaskID, so setting the same speed again changes
        /// nothing.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored r, g and b. Alpha is not stored, so the
        /// setter compares and keeps only the three color channels, and a change to alpha alone
        /// bumps nothing.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                    NavigationViewModel.Instance.mixCircle.breath.g,
                    NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            // Unlike the speed and color setters, this bumps newTaskID even when the same byte is
            // written again.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        #region 页面通用命令
        /// <summary>
        /// 页面切换时发送报文
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(GD64S.RedundanceEnum.SYNC_DELAY);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MC_BreathPageCmd member, with case ignored.
            // A non-string fails the cast, and an unknown name makes Enum.Parse throw. Parsed
            // members other than OPEN and CLOSE do nothing.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // The thread is set up only while tPage is null, so reopening reuses it and
                    // mre.Set releases it again; CLOSE pairs with this through mre.Reset.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays put. Otherwise
            // conn_index picks the fastConnList entry whose send buffer receives the frame, and
            // writeAddr picks the row.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // initheader
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // Offset 3 holds the constant 3 on this page, while the other mode pages write
                // their own value here. Offsets 2, 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                //break_0info
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed);                                                 //速度(低位在前4)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BreathSpeed) >> 8);  //速度(高位在后5)
                //break_0_info
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;     //是否自定义颜色(0关1开8)
                // BreathColor is read once per channel, so each of these lines builds its own
                // brush from the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;    //R(9)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;    //G(10)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;   //B(11)

                // Moves to the next row after filling this one. The modulo keeps writeAddr in
                // 0..511, so after row 511 the next frame goes to row 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}
