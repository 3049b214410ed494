/*
 * Exposes the helix mode's speed, color and custom-color flag as bindable properties backed
 * directly by NavigationViewModel.Instance.mixButtom.helix, and serialises them into the connected
 * device's send buffer. Each accepted property change increments newTaskID. PageCmd drives the
 * page: "OPEN", also issued when the view loads, creates the page thread once, sets mre, stores
 * HELIX in MB_Mode and enables the page, while "CLOSE" resets mre and disables it. PageThread_Proc
 * writes one row at writeAddr and steps writeAddr around a 512-row ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.M96F
{
    public class MB_HelixViewModel : Helpers.ViewModelBase
    {
        private static MB_HelixViewModel instance;
        /// <summary>
        /// Built lazily on first read. Assigning null through the setter causes a new instance on
        /// the next read.
        /// </summary>
        public static MB_HelixViewModel Instance
        {
            get { if (instance == null) instance = new MB_HelixViewModel(); return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// The value lands in a ushort, so out-of-range ints wrap: 65536 stores 0 and -2 stores
        /// 65534. newTaskID increments only on a real difference.
        /// </summary>
        public int HelixSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.helix.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// A fresh opaque brush is created on every read from the three stored bytes. The setter
        /// copies out R, G and B and drops the brush and its alpha.
        /// </summary>
        public SolidColorBrush HelixColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b));
            }
            set
            {

                // Colors assigned while the page is disabled are ignored entirely. A null brush
                // while enabled throws when its Color is read.
                if (IsEnabled)
                {

                    // If any channel differs, all three are rewritten and newTaskID rises once.
                    // For example, stored (0,128,255) and incoming (0,128,254) trigger the write,
                    // while equal colors change nothing.
                    if ((NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G) ||
                         (NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                        newTaskID++;

                    }

                };

            }
        }

        /// <summary>
        /// Stores and bumps newTaskID on every assignment, even a repeated one.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the view opens the page at once.
        /// </summary>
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
            // Parsing ignores case. A null or non-string parameter, or a name not in
            // MB_HelixPageCmd, throws before the switch.
            switch ((MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), parameter as string, true))
            {
                //启用页面
                case MB_HelixPageCmd.OPEN:

                    // The thread is created with 30 only the first time. Later OPENs find tPage
                    // set and just set mre.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;

                    newTaskID++;

                    IsEnabled = true;
                    break;

                //关闭页面
                case MB_HelixPageCmd.CLOSE:
                    // Pairs with the Set in OPEN. The thread object survives, so reopening does
                    // not recreate it.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no selected connection (-1), the method returns without writing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (int)MB_MODE_CMD.HELIX;

                // Little-endian split of the speed: 513 gives 1 at index 4 and 2 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HelixSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8);

                // Index 3 and indices 6–7 stay as a previous pass left them, since only 0–2, 4–5
                // and 8–11 are set.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HelixColor.Color.B;

                // Wrapping at 512 sends writeAddr from 511 to 0, reusing the oldest row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
