/*
 * Binds the speed, colour and custom-colour flag of the blink entry in
 * NavigationViewModel.Instance.mixCircle, which is the only place those values live. Setters write
 * straight into that entry and increment newTaskID when they take effect. On load the page runs
 * OPEN, which creates the page thread if tPage is null, sets mre and makes BLINK the current
 * MC_Mode. CLOSE resets mre. PageThread_Proc then encodes the blink values as one row of the
 * active connection's send buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

using RenraDex.Keyboard;
using RenraDex.Keyboard.ID68;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.ID68
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Singleton storage, empty until Instance is first read.
        /// </summary>
        private static MC_BlinkViewModel _instance;

        /// <summary>
        /// The getter creates the instance on demand without a lock. Assigning through the setter
        /// replaces it, and assigning null causes a new instance on the next read.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_BlinkViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Backed by a ushort, so the int is truncated on write: 66000 becomes 464.
        /// </summary>
        public int BlinkSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.blink.speed1;
            set
            {
                // No write and no increment when the value is unchanged.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)(value);
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Each get returns a new brush with alpha 255 made from the stored channels. The setter
        /// ignores alpha, so only an RGB difference stores the colour and increments newTaskID. A
        /// null brush throws when its Color is read.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                )
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Unlike speed and colour, this setter increments newTaskID on every assignment, including
        /// the current value.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            set
            {

                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID = ++newTaskID;
            }
        }

        #region loadedCmd

        /// <summary>
        /// Opens on load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN's integer value is passed as text, because PageCmd_Execute parses a string
            // parameter.
            PageCmd.Execute(Convert.ToString((int)MC_BlinkPageCmd.OPEN));
        }

        #endregion loadedCmd

        #region pageCmd

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of a name or number. A non-string parameter or an unknown
            // name throws, and an undefined number matches no case, so nothing runs.
            switch ((MC_BlinkPageCmd)(Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true)))
            {
                case MC_BlinkPageCmd.OPEN:
                    // Creates the page thread only once, and later OPENs skip this.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    // Set on each OPEN and reset on CLOSE.
                    mre.Set();

                    // Switches the shared mode to BLINK, so MC_Mode follows whichever page opened
                    // last.
                    NavigationViewModel.Instance.MC_Mode = (byte)(MC_MODE_CMD.BLINK);
                    newTaskID = ++newTaskID;

                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:

                    // tPage is not cleared, so the next OPEN reuses the same thread.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        #endregion pageCmd

        #region pageThread


        /// <summary>
        /// Queues one record in row writeAddr of the connection's send buffer, filling bytes 0, 1,
        /// 3, 4, 5 and 8–11 and leaving bytes 2, 6 and 7 as they were.
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing is written and writeAddr is unchanged while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(MC_MODE_CMD.BLINK);
                // Speed goes out low byte first: 513 (0x0201) gives byte 4 = 0x01 and byte 5 =
                // 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BlinkColor is rebuilt for each of bytes 9, 10 and 11, each time from the current
                // stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // Advances writeAddr and, on the next line, wraps it modulo 512, so after row 511
                // the next record goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
        #endregion pageThread
    }
}
