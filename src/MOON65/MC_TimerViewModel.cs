/*
 * Edits the timer lighting mode's speed, colour and custom-colour flag. The values live in
 * NavigationViewModel.Instance.mixCircle.timer, and setters that store a change bump the inherited
 * newTaskID counter. Opening the page starts the page thread once, resumes it and selects TIMER as
 * MC_Mode, while closing only pauses it. PageThread_Proc packs mode, speed and colour into the
 * next row of the active connection's send ring and advances its write index.
 */
using Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_TimerViewModel : ViewModelBase
    {
        #region --- NotifyProperty definitions ---

        /// <summary>
        /// Null until Instance is first read or assigned.
        /// </summary>
        private static MC_TimerViewModel instance = null;

        /// <summary>
        /// Creates the instance on first read; assigning null causes a fresh one on the next read.
        /// </summary>
        public static MC_TimerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_TimerViewModel();
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Updates only on a differing value. The ushort cast wraps, so 65540 is stored as 4.
        /// </summary>
        public int TimerSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.timer.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter makes a new opaque brush from the stored bytes each time. The setter compares
        /// R, G and B only, so alpha is discarded. A null brush throws NullReferenceException at
        /// value.Color.
        /// </summary>
        public SolidColorBrush TimerColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r, NavigationViewModel.Instance.mixCircle.timer.g, NavigationViewModel.Instance.mixCircle.timer.b)); }

            set
            {
                if (
                        NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R ||
                        NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G ||
                        NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Always bumps newTaskID, even when the byte does not change.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.timer.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region --- Page Init ---
        /// <summary>
        /// Page loading goes through PageCmd as an OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute(mc_timer_page_cmd.OPEN.ToString()); }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Expects a string naming a mc_timer_page_cmd member, matched ignoring case. Any other
            // name makes Enum.Parse throw ArgumentException.
            switch ((mc_timer_page_cmd)Enum.Parse(typeof(mc_timer_page_cmd), (string)parameter, true))
            {
                case mc_timer_page_cmd.OPEN:
                    // The thread is built on the first open only; reopening resumes it.
                    if (tPage == null) PageThreadInit(30);      //如果子线程尚未初始化，首先初始化子线程
                    mre.Set();                                  //子线程假死恢复
                    // MC_Mode keeps TIMER after CLOSE until another page opens.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.TIMER; newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_timer_page_cmd.CLOSE:
                    mre.Reset();                                //子线程假死开始
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Writes are skipped while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the 2D send buffer. Bytes 2, 6 and 7 are not set and keep
                // their previous values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.TIMER;

                // Speed is split low byte first: 300 gives 44 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TimerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TimerSpeed >> 8);

                // The flag sits in byte 8, followed by R, G and B in bytes 9 to 11. Each colour
                // byte comes from a separately built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;

                // The modulo keeps the index in 0 to 511, so the record after row 511 lands in row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
