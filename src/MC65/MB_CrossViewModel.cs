/*
 * Binds the cross effect's speed, color and custom-color flag straight to
 * NavigationViewModel.Instance.mixButtom.cross, the shared store these pages edit. Each effective
 * change increments newTaskID. OPEN creates the page thread once, sets mre, selects the CROSS mode
 * and enables the page; CLOSE resets mre and disables it. PageThread_Proc queues the current
 * settings as one record in the active connection's send ring.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_CrossViewModel : ViewModelBase
    {
        private static MB_CrossViewModel _instance = null;
        /// <summary>
        /// Lazily built on first read; the setter may replace it.
        /// </summary>
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_CrossViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int CrossSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.cross.speed1; }
            set
            {
                // Only a new value is stored, cast to ushort, so 65537 is kept as 1.
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush CrossColor
        {
            get
            {
                // Builds a new brush on each read from the shared r, g and b bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r,
                                                         NavigationViewModel.Instance.mixButtom.cross.g,
                                                         NavigationViewModel.Instance.mixButtom.cross.b));
            }
            set
            {
                // Nothing is stored while IsEnabled is false.
                if (IsEnabled == true)
                {
                    // If any one channel differs, all three are written and newTaskID is bumped.
                    if (NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB; }
            set
            {
                // newTaskID rises even when the assigned flag equals the stored one.
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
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
            // The parse ignores case; an unknown name throws ArgumentException.
            MB_CrossPageCmd type = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);

            switch (type)
            {
                case MB_CrossPageCmd.OPEN:

                // Later OPENs reuse the existing page thread.
                if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;

                    newTaskID++;

                    IsEnabled = true;
                    break;
                case MB_CrossPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Without an active connection (-1) no record is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                var conn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];

                // Fixed three-byte header; bytes 3, 6 and 7 keep their earlier contents.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 0] = 0x08;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 1] = 0x05;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 2] = 0x0E;
                // Low byte first: 500 (0x01F4) gives 0xF4 in byte 4 and 0x01 in byte 5.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // writeAddr advances and wraps from 511 to 0.
                conn.hidDev.sendBuf.writeAddr++;
                conn.hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
