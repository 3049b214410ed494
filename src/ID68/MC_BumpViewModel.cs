/*
 * Binds the bump entry of NavigationViewModel.Instance.mixCircle (speed, colour, custom-colour
 * flag) to the page, and that shared entry is the only store. Setters write into it and increment
 * newTaskID when a change takes effect. The load command triggers OPEN, which creates the page
 * thread once, sets mre and selects BUMP as MC_Mode. CLOSE resets mre. PageThread_Proc turns the
 * stored bump values into one row of the active connection's send buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

using RenraDex.Keyboard;
using RenraDex.Keyboard.ID68;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.ID68
{
    public class MC_BumpViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the singleton and remains null until Instance is first read.
        /// </summary>
        private static MC_BumpViewModel _instance;

        /// <summary>
        /// Created on the first get without locking. Replacing it through the setter, or setting
        /// null, changes what later reads return or rebuild.
        /// </summary>
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_BumpViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The value is stored as a ushort, so the int cast wraps anything outside 0..65535: 65536
        /// is stored as 0.
        /// </summary>
        public int BumpSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.bump.speed1;
            set
            {
                // An unchanged value causes no write and no newTaskID increment.
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)(value);
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Returns a new brush with full alpha built from the stored r, g and b on each get. The
        /// setter compares and stores RGB only, so alpha-only changes are ignored. A null value
        /// throws on the Color read.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                )
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The setter always writes and increments newTaskID, with no check for an unchanged value.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID = ++newTaskID;
            }
        }

        #region loadedCmd

        /// <summary>
        /// Opens on load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN travels as the string of its integer value, which Enum.Parse accepts.
            PageCmd.Execute(Convert.ToString((int)MC_BumpPageCmd.OPEN));
        }

        #endregion loadedCmd

        #region pageCmd

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Parses a name case-insensitively or a number. A non-string parameter fails the cast,
            // an unknown name throws, and an unmatched number simply hits neither case.
            switch ((MC_BumpPageCmd)(Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true)))
            {
                case MC_BumpPageCmd.OPEN:
                    // The thread is created on the first OPEN only, and after that tPage is
                    // reused.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    // Set on every OPEN, and reset again by CLOSE.
                    mre.Set();

                    // Records BUMP as the current mode in the shared navigation model.
                    NavigationViewModel.Instance.MC_Mode = (byte)(MC_MODE_CMD.BUMP);
                    newTaskID = ++newTaskID;

                    IsEnabled = true;
                    break;
                case MC_BumpPageCmd.CLOSE:

                    // Resets mre and keeps tPage, so reopening only needs to set it again.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        #endregion pageCmd

        #region pageThread


        /// <summary>
        /// Fills bytes 0, 1, 3, 4, 5 and 8–11 of row writeAddr in the connection's send buffer,
        /// then advances writeAddr. Bytes 2, 6 and 7 keep their earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            // Skipped entirely, with writeAddr unchanged, while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(MC_MODE_CMD.BUMP);
                // Little-endian speed: 768 (0x0300) gives byte 4 = 0x00 and byte 5 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BumpSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each BumpColor access builds a fresh brush from the current stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;

                // Moves to the next row, and the next line wraps it so that 512 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
        #endregion pageThread
    }
}
