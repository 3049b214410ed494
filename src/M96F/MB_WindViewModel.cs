/*
 * Turns the stored wind settings into page properties and queues them as a record in the connected
 * device's send buffer. Direction assignments always increment the inherited newTaskID, while
 * speed and colour do so only when a value actually changes. OPEN starts the page thread once,
 * sets mre, sets MB_Mode to WIND and enables colour edits, while CLOSE resets mre and disables
 * them. PageThread_Proc copies mixButtom.mode, direction, speed and colour into the row at
 * writeAddr and then moves on around a ring of 512 rows.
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
    /// <summary>
    /// View model for the wind effect page. Speed, colour and direction live in mixButtom.wind.
    /// </summary>
    public class MB_WindViewModel : ViewModelBase
    {
        private static MB_WindViewModel instance;
        /// <summary>
        /// Created on first read; the setter overwrites the shared reference.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_WindViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Speed round-trips through a ushort, so 65536 is stored as 0.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Stores any byte with no range check and increments newTaskID even when the value is
        /// unchanged.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Getter and setter both go through mixButtom.wind, so the brush reflects the stored bytes
        /// rather than any brush assigned while disabled.
        /// </summary>
        public SolidColorBrush WindColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.wind.r,
                    NavigationViewModel.Instance.mixButtom.wind.g,
                    NavigationViewModel.Instance.mixButtom.wind.b
                    ));
            }
            set
            {
                // A disabled page ignores colour assignments without incrementing newTaskID.
                if (IsEnabled == false) return;
                if (
                    NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(((int)MB_WindPageCmd.OPEN).ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// CLOSE and OPEN are the only handled commands; other parsed values fall through.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_WindPageCmd cmd = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_WindPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_WindPageCmd.OPEN:
                    // The tPage set here survives CLOSE, since CLOSE only changes mre and
                    // IsEnabled.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means nothing is queued on this call.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Direction goes into index 3. Index 8 is not written for this effect, and neither
                // are 6 and 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Two-byte speed, low byte first: 513 (0x0201) gives 1 at index 4 and 2 at index
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
                //自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                // The colour bytes come from WindColor, which rebuilds a brush on each of these
                // reads.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
                // The index moves only after the row is complete, then wraps to stay within 0 to
                // 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
