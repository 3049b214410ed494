/*
 * Binds the bump effect's speed, color and custom-color flag straight to
 * NavigationViewModel.Instance.mixButtom.bump. Every read and write reaches that shared object,
 * and each effective change increments newTaskID. OPEN starts the page thread on first use, sets
 * mre, switches MB_Mode to BUMP and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc copies the current settings into one slot of the active connection's send ring.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_BumpViewModel : ViewModelBase
    {
        private static MB_BumpViewModel _instance = null;
        /// <summary>
        /// Created on first access; the setter can replace it.
        /// </summary>
        public static MB_BumpViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BumpViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int BumpSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.bump.speed1; }
            set
            {
                // Stores only differing values, truncated to ushort, so 65536 is kept as 0.
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BumpColor
        {
            get
            {
                // Every read returns a new brush built from the shared r, g and b bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r,
                                                         NavigationViewModel.Instance.mixButtom.bump.g,
                                                         NavigationViewModel.Instance.mixButtom.bump.b));
            }
            set
            {
                // Color assignments are ignored until OPEN enables the page.
                if (IsEnabled == true)
                {
                    // A difference in any one channel rewrites all three channels and bumps
                    // newTaskID.
                    if (NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB; }
            set
            {
                // This setter bumps newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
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
            // Enum.Parse ignores case and throws ArgumentException for an unknown name.
            MB_BumpPageCmd type = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true);

            switch (type)
            {
                case MB_BumpPageCmd.OPEN:

                // The page thread is created once and kept across CLOSE and OPEN.
                if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;

                    newTaskID++;

                    IsEnabled = true;
                    break;
                case MB_BumpPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // -1 means no active connection, so nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                var conn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];

                // Fixed three-byte header; bytes 3, 6 and 7 are not touched.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 0] = 0x08;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 1] = 0x05;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 2] = 0x0F;
                // Speed is split low byte first: 258 (0x0102) gives 0x02 in byte 4 and 0x01 in
                // byte 5.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // Modulo 512 wraps slot 511 to 0.
                conn.hidDev.sendBuf.writeAddr++;
                conn.hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
