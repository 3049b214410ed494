/*
 * Connects the wave effect's speed, colour and custom-colour flag, stored in
 * NavigationViewModel.Instance.mixButtom.wave, to the page and queues them into the connected
 * device's send buffer. The flag setter increments the inherited newTaskID on every assignment.
 * Speed and colour increment it only on a real change, and colour only while IsEnabled is true.
 * OPEN starts the page thread if tPage is null, sets mre, selects WAVE as MB_Mode and enables
 * colour edits, while CLOSE resets mre and clears IsEnabled. PageThread_Proc appends one record
 * per call to a ring of 512 rows.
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
    public class MB_WaveViewModel : ViewModelBase
    {
        private static MB_WaveViewModel instance;
        /// <summary>
        /// A single shared instance is created on first access. The setter may overwrite it,
        /// including with null.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_WaveViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The int view of speed1: reads give 0 to 65535, and writes are narrowed by a ushort cast.
        /// </summary>
        public int WaveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The alpha of the returned brush is always 255 because Color.FromRgb is used.
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.wave.r,
                    NavigationViewModel.Instance.mixButtom.wave.g,
                    NavigationViewModel.Instance.mixButtom.wave.b
                    ));
            }
            set
            {
                // Ignored unless the page is open, so a disabled page keeps the last stored wave
                // colour.
                if (IsEnabled == false) return;
                if (
                    NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Stored and sent as given, so any byte value reaches index 8 of the record.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Opening on load goes through PageCmd with OPEN's numeric string.
            PageCmd.Execute(((int)MB_WavePageCmd.OPEN).ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A defined value other than CLOSE or OPEN matches no case and
            // changes nothing.
            MB_WavePageCmd cmd = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_WavePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_WavePageCmd.OPEN:
                    if (tPage == null)
                    {
                        // Only the first OPEN reaches this line. tPage is never cleared in this
                        // class, so CLOSE does not discard the thread.
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Skipped entirely while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Index 2 is a fixed value here rather than mixButtom.mode. Indexes 3, 6 and 7 are
                // left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // The speed's low byte goes to index 4 and its high byte to index 5: 256 writes 0
                // then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // Advance and wrap, so 511 becomes 0. sendBuf.data must therefore hold at least
                // 512 rows for these writes to stay in range.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
