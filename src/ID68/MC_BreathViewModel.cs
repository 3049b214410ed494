/*
 * Connects the breath entry of NavigationViewModel.Instance.mixCircle (speed, RGB colour,
 * custom-colour flag) to the view, and holds no copies of those values. Every setter writes
 * through to that entry and increments newTaskID when the write takes effect. Loading runs OPEN,
 * which creates the page thread on first use, sets mre and marks BREATH as MC_Mode. CLOSE resets
 * mre. PageThread_Proc serialises the breath values into one row of the active connection's send
 * buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

using RenraDex.Keyboard;
using RenraDex.Keyboard.ID68;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.ID68
{
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first Instance read creates the singleton.
        /// </summary>
        private static MC_BreathViewModel _instance;

        /// <summary>
        /// Lazily constructed with no synchronisation. The public setter can swap the instance or
        /// clear it to force a new one on the next get.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_BreathViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The int is cast to ushort when stored, so values wrap modulo 65536: −1 is stored as
        /// 65535.
        /// </summary>
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
            set
            {
                // Skips the write and the newTaskID increment for an unchanged value.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)(value);
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The getter constructs an opaque brush from the stored channels on every call. The setter
        /// stores R, G and B only when one of them differs, ignores alpha, and throws if given
        /// null.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                )
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Assignment always increments newTaskID, even when the flag already holds the value.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            set
            {

                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID = ++newTaskID;
            }
        }

        #region loadedCmd

        /// <summary>
        /// Opens on load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN is passed as its integer value in string form, the format PageCmd_Execute
            // parses.
            PageCmd.Execute(Convert.ToString((int)MC_BreathPageCmd.OPEN));
        }

        #endregion loadedCmd

        #region pageCmd

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Accepts a name in any case or a number. A non-string parameter fails the cast, an
            // unknown name throws, and a number not defined in MC_BreathPageCmd matches no case
            // and does nothing.
            switch ((MC_BreathPageCmd)(Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true)))
            {
                case MC_BreathPageCmd.OPEN:
                    // Starts the page thread only the first time, since tPage stays set
                    // afterwards.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    // OPEN sets mre each time, and CLOSE undoes it.
                    mre.Set();

                    // Makes BREATH the current mode in the shared navigation model.
                    NavigationViewModel.Instance.MC_Mode = (byte)(MC_MODE_CMD.BREATH);
                    newTaskID = ++newTaskID;

                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:

                    // Only resets mre, leaving tPage in place for the next OPEN.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        #endregion pageCmd

        #region pageThread


        /// <summary>
        /// Writes one record into row writeAddr of the connection's send buffer, then moves to the
        /// next row. Bytes 2, 6 and 7 are left as they were.
        /// </summary>
        public override void PageThread_Proc()
        {
            // Does nothing, and leaves writeAddr alone, when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(MC_MODE_CMD.BREATH);
                // Low byte then high byte: 258 (0x0102) gives byte 4 = 0x02 and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Three reads of BreathColor build three brushes, and each takes the stored
                // channel at the moment it is read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // Increment, then wrap modulo 512 on the next line: row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
        #endregion pageThread
    }
}
