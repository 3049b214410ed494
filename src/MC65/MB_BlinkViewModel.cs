/*
 * Binds the blink effect's speed, color, custom-color flag and direction straight to
 * NavigationViewModel.Instance.mixButtom.blink, so every read and write goes to that shared
 * object. Each effective change increments newTaskID. OPEN starts the page thread once, sets mre,
 * switches MB_Mode to BLINK and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc packs the current settings into one record in the active connection's send ring.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{ 
    public class MB_BlinkViewModel : ViewModelBase
    {
        private static MB_BlinkViewModel _instance = null;
        /// <summary>
        /// Created on first read; assigning the setter replaces the shared instance.
        /// </summary>
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BlinkViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.blink.speed1; }
            set
            {
                // Only a differing value is stored. The int is cast to ushort, so 70000 is kept as
                // 4464.
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BlinkColor
        {
            get
            {
                // A new brush is built on every read from the shared r, g and b bytes, so
                // PageThread_Proc builds three brushes per record.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r,
                                                         NavigationViewModel.Instance.mixButtom.blink.g,
                                                         NavigationViewModel.Instance.mixButtom.blink.b));
            }
            set
            {
                // Color assignments are dropped while the page is disabled, that is, before OPEN
                // or after CLOSE.
                if (IsEnabled == true)
                {
                    // A difference in any one channel writes all three and bumps newTaskID.
                    if (NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB; }
            set
            {
                // Unlike BlinkSpeed, this setter and the Dir setter increment newTaskID even when
                // the value is unchanged.
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.blink.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown name makes Enum.Parse throw ArgumentException.
            MB_BlinkPageCmd type = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);

            switch (type)
            {
                case MB_BlinkPageCmd.OPEN:

                // The page thread is created once and reused on later OPENs.
                if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;

                    newTaskID++;

                    IsEnabled = true;
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no active connection (-1) nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                var conn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];

                // Bytes 0 to 2 form a fixed header; bytes 6 and 7 are not written here and keep
                // whatever the slot already held.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 0] = 0x08;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 1] = 0x05;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 2] = 0x12;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed goes out low byte first: 300 (0x012C) puts 0x2C in byte 4 and 0x01 in byte
                // 5.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Advancing modulo 512 wraps slot 511 back to 0.
                conn.hidDev.sendBuf.writeAddr++;
                conn.hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
