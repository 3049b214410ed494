/*
 * Edits the breath entry of the shared mixCircle settings on NavigationViewModel.Instance (speed,
 * RGB colour and custom-colour flag) and turns them into device reports. Setters change that
 * shared object directly and count changes in newTaskID. The page command parses OPEN or CLOSE.
 * OPEN creates the page thread on first use, calls mre.Set, sets MC_Mode to BREATH and enables the
 * page, while CLOSE calls mre.Reset and disables it. PageThread_Proc writes one report per call
 * into the selected connection's send buffer and advances its 512-row write index.
 */
using Helpers;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT64
{
    public class MC_BreathViewModel : ViewModelBase
    {
        private static MC_BreathViewModel _instance;

        /// <summary>
        /// Returns the cached instance, building it only when the field is null.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BreathViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Cast to ushort on set, so 65537 is stored as 1. newTaskID moves only when the stored
        /// value differs.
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
        /// Reads wrap the stored bytes in a new opaque brush. Writes update all three channels if
        /// any one differs and ignore alpha.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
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

            // Unconditional: even re-setting the current flag increments newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }



        /// <summary>
        /// Loading reuses the OPEN command path by passing its name as a string.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; the parameter must be a string naming a MC_BreathPageCmd
            // member, or this line throws.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)System.Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // Only the first OPEN builds the page thread; a later OPEN after CLOSE finds
                    // tPage already set.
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

        /// <summary>
        /// 页面线程执行函数
        /// </summary>
        public override void PageThread_Proc()
        {
            // With conn_index -1 the call does nothing. Otherwise row writeAddr gets 0x08 and 0x0b
            // in bytes 0 and 1 and code 0x03 in byte 3; bytes 2, 6 and 7 are left untouched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x03;
                // Speed 256 (0x0100) yields byte 4 = 0x00 and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                // The flag goes in byte 8 and the colour in bytes 9 to 11, with a new brush built
                // for each channel read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps the index inside the 512 rows, wrapping 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}
