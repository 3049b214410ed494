/*
 * Holds breath-mode settings as properties that read and write
 * NavigationViewModel.Instance.mixCircle.breath directly, so every reader sees the shared model
 * and this class keeps no copy. Setters bump the inherited newTaskID counter when they store a
 * value. OPEN starts the page thread once, releases it through mre and sets the shared MC_Mode.
 * PageThread_Proc then packs the speed, the custom-RGB flag and the colour into the next row of
 * the connected device's send buffer, and CLOSE only resets mre and clears IsEnabled.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_BreathViewModel : ViewModelBase
    {
        static private MC_BreathViewModel _Instance;
        /// <summary>
        /// The instance is created on the first get, with no locking. The public setter can swap
        /// it, and setting null makes the next get build a fresh one.
        /// </summary>
        static public MC_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_BreathViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        //model
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                // The int is compared with the stored ushort and then cast down, so values outside
                // 0 to 65535 wrap: 70000 is stored as 4464. newTaskID moves only when the value
                // differs.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }

            }
        }

        public SolidColorBrush BreathColor
        {
            get
            {
                // Every get builds a new brush from the stored channels, and FromRgb makes it
                // fully opaque.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // Only R, G and B are compared, so an alpha-only change is ignored and does not
                // bump newTaskID. A null value throws when Color is read.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }

            }
        }

        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter bumps newTaskID on every assignment, even
                // when the same byte is written again.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }



        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so the "open" sent by LoadedCmd_Execute matches OPEN. Any
            // other name throws.
            MC_BreathPageCmd _cmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (_cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // tPage is not cleared by CLOSE, so a reopen skips PageThreadInit and only
                    // calls mre.Set again.
                    if (tPage==null)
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
                default:
                    break;
            }

        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each line indexes the current row by writeAddr. Offsets 2, 6 and 7 are never
                // assigned here and keep whatever that reused row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // BreathSpeed goes out low byte first: 300 gives 44 at offset 4 and 1 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // The row index advances and wraps at 512, so the rows form a ring: after row 511,
                // writing resumes at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
