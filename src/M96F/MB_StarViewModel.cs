/*
 * Exposes the star effect's speed, count and colour from
 * NavigationViewModel.Instance.mixButtom.star and queues them as one record in the connected
 * device's send buffer. Storing a changed value increments the inherited newTaskID. OPEN starts
 * the page thread if none exists, sets mre, selects STAR as MB_Mode and enables colour edits,
 * while CLOSE resets mre and disables them. Unlike the rotation page, byte 2 of each record is
 * copied from mixButtom.mode rather than being a fixed value, and no custom-colour flag is sent.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Timers;
using Microsoft.Win32;
using RenraDex.Helpers;


namespace RenraDex.Keyboard.M96F
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel instance;
        /// <summary>
        /// Lazy getter for the shared instance. The public setter lets callers swap or clear it.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StarViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Reads speed1. Values outside 0 to 65535 wrap in the ushort cast.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The count is kept in the field named speed2, using the same ushort storage as StarSpeed.
        /// Setting 65536 stores 0. Because the check compares the int before the cast, repeating
        /// 65536 still increments newTaskID.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// A fresh brush is built on each read, and PageThread_Proc reads this property three times
        /// per record.
        /// </summary>
        public SolidColorBrush StarColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.star.r,
                    NavigationViewModel.Instance.mixButtom.star.g,
                    NavigationViewModel.Instance.mixButtom.star.b
                    ));
            }
            set
            {
                // Edits made before OPEN or after CLOSE are ignored and leave newTaskID unchanged.
                if (IsEnabled == false) return;
                // The opacity of the incoming brush is ignored; only R, G and B are compared and
                // stored.
                if (
                    NavigationViewModel.Instance.mixButtom.star.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.star.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.star.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN's numeric value as text, which the Enum.Parse in PageCmd_Execute accepts.
            PageCmd.Execute(((int)MB_StarPageCmd.OPEN).ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            MB_StarPageCmd cmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_StarPageCmd.OPEN:
                    // Only the first OPEN creates a thread. Every OPEN then sets mre and
                    // increments newTaskID, even if the page was already open.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 copies mixButtom.mode, so it reflects whatever mode is stored there when
                // the record is built.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed and count each take two bytes, low byte first. For example, a count of 258
                // (0x0102) writes 2 at index 6 and 1 at index 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
                //自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                // Index 8 is not written for this effect and keeps its previous content, and so
                // does index 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
                // writeAddr moves to the next row only after every byte is in place, and % 512
                // keeps it within 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
