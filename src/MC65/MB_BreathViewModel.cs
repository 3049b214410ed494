/*
 * Binds the breath effect's speed, color and custom-color flag straight to
 * NavigationViewModel.Instance.mixButtom.breath, so this view model holds no copy of them. Each
 * effective change increments newTaskID. OPEN creates the page thread once, sets mre, selects the
 * BREATH mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc writes one
 * record with these settings into the active connection's 512-slot send ring.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel _instance = null;
        /// <summary>
        /// Lazily created on first read; the setter swaps in another instance.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                // Unchanged values are skipped. Storing casts to ushort, so -1 becomes 65535.
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            get
            {
                // Each read builds a fresh brush from the shared r, g and b bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r,
                                                         NavigationViewModel.Instance.mixButtom.breath.g,
                                                         NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // While the page is disabled, color assignments have no effect.
                if (IsEnabled == true)
                {
                    // Any one differing channel causes all three to be written.
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                // newTaskID is bumped even when the same flag value is assigned again.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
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
            // Case-insensitive parse; a name outside MB_BreathPageCmd throws ArgumentException.
            MB_BreathPageCmd type = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);

            switch (type)
            {
                case MB_BreathPageCmd.OPEN:

                // Reopening reuses the existing page thread and only sets mre.
                if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;

                    newTaskID++;

                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No record is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                var conn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];

                // Fixed three-byte header; bytes 3, 6 and 7 are left as they were in that slot.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 0] = 0x08;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 1] = 0x05;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 2] = 0x03;
                // Little-endian speed: 1000 (0x03E8) gives 0xE8 in byte 4 and 0x03 in byte 5.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // writeAddr wraps from 511 to 0.
                conn.hidDev.sendBuf.writeAddr++;
                conn.hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
