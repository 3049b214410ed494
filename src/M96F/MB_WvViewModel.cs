/*
 * Holds the settings of one lighting effect page (speed, color and a custom-RGB flag) and copies
 * them into rows of the active connection's send buffer. The properties keep no state of their
 * own: they read and write the wv record under NavigationViewModel.Instance.mixButtom, and each
 * accepted change bumps newTaskID. PageCmd with OPEN starts the page thread on first use, sets
 * mre, selects the WV mode and enables the page, while CLOSE resets mre and disables it.
 * PageThread_Proc builds one buffer row from the same properties each time it runs.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MB_WvViewModel : ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Created lazily on the first read of Instance. The setter can swap in another object, and
        /// MixButtomViewModel sends its CLOSE to whatever Instance returns at that moment.
        /// </summary>
        private static MB_WvViewModel _instance;

        public static MB_WvViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WvViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        /// <summary>
        /// Speed is stored as a 16-bit value. The getter widens it to int, and the setter bumps
        /// newTaskID only when the int it receives differs from the stored value.
        /// </summary>
        public int WvSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464 and -1 is
                    // stored as 65535.
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b bytes. Whatever alpha the
        /// assigned brush had, the brush read back has alpha 255.
        /// </summary>
        public SolidColorBrush WvColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                // Assignments made while IsEnabled is false are dropped. That covers the time
                // before OPEN finishes and any time after CLOSE.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        /// <summary>
        /// This setter bumps newTaskID on every assignment, even when the value is unchanged.
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                ++newTaskID;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override Boolean PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names match case-insensitively, so "open" works. A name outside MB_WvPageCmd makes
            // Enum.Parse throw, and a parameter that is not a string fails the cast.
            MB_WvPageCmd cmdindex = (MB_WvPageCmd)Enum.Parse(typeof(MB_WvPageCmd), (String)parameter, true);

            switch (cmdindex)
            {
                case MB_WvPageCmd.OPEN:

                    // The thread is created only while tPage is null, so later OPENs reuse it. The
                    // value 30 is handed to PageThreadInit unchanged.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }

                    this.mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.WV;

                    // newTaskID is bumped on every OPEN, not only when a setting changed.
                    // IsEnabled is set last, so WvColor assignments stay blocked until the mode
                    // has been selected.
                    ++this.newTaskID;

                    IsEnabled = true;

                    break;

                case MB_WvPageCmd.CLOSE:

                    // CLOSE leaves the stored settings and MB_Mode as they are. It only resets mre
                    // and disables the page, which also blocks WvColor writes.
                    this.mre.Reset();

                    IsEnabled = false;

                    break;

            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1 the call writes nothing and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the send buffer. Bytes 0 to 2 get fixed values, 4 and 5
                // the speed, 8 the custom-RGB flag, and 9 to 11 the color. Bytes 3, 6 and 7 keep
                // whatever that row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x10;

                // Speed is written low byte first: 300 (0x012C) puts 0x2C in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;

                // Incrementing and then taking the value modulo 512 makes the rows a ring. After
                // row 511 the next write goes to row 0 and overwrites it.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
