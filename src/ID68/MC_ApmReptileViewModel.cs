/*
 * Exposes the speed, RGB colour and custom-colour flag of the apm_reptile entry in
 * NavigationViewModel.Instance.mixCircle for data binding, and keeps no values of its own apart
 * from the singleton. Each setter writes through to that shared entry and, when the write takes
 * effect, increments newTaskID. Loading the page runs the OPEN command. OPEN calls PageThreadInit
 * only while tPage is null, sets mre and switches MC_Mode to APM_REPTILE, while CLOSE resets mre.
 * PageThread_Proc reads the same values back and packs them into one row of the current
 * connection's send buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

using RenraDex.Keyboard;
using RenraDex.Keyboard.ID68;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.ID68
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, which stays null until the first read.
        /// </summary>
        private static MC_ApmReptileViewModel _instance;

        /// <summary>
        /// Built lazily on the first get, with no locking. The setter can replace the instance, and
        /// assigning null makes the next get construct a fresh one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_ApmReptileViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The shared entry stores speed as a ushort, so the int is cast on write: 70000 is stored
        /// as 4464 (70000 − 65536).
        /// </summary>
        public int ApmReptileSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            set
            {
                // An equal value skips both the write and the increment, so rebinding the same
                // speed changes nothing.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)(value);
                    newTaskID = ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored r, g and b on every read. The
        /// setter compares only R, G and B, so a brush that differs only in alpha leaves the state
        /// and newTaskID untouched.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            set
            {
                if( (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R) 
                    || (NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G) 
                    || (NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                )
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID = ++newTaskID;
                }
                    
            }
        }

        /// <summary>
        /// The setter has no equality check, so every assignment, even of the current value,
        /// increments newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            set
            {

                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID = ++newTaskID;
            }
        }

        #region loadedCmd

        /// <summary>
        /// On load the page runs its own OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes OPEN's numeric value as text, which Enum.Parse in PageCmd_Execute accepts as
            // well as a member name.
            PageCmd.Execute(Convert.ToString((int)MC_ApmReptilePageCmd.OPEN));
        }

        #endregion loadedCmd

        #region pageCmd

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string, or the cast throws. An unknown name throws
            // ArgumentException. An undefined number parses without error but matches no case, so
            // nothing happens. Case is ignored, so "close" works.
            switch ((MC_ApmReptilePageCmd)(Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true)))
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // Only the first OPEN creates the page thread, and later opens reuse tPage.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    // Sets mre on every OPEN, whether the thread was just created or already
                    // existed.
                    mre.Set();

                    // Records APM_REPTILE as the current mode in the shared navigation model.
                    NavigationViewModel.Instance.MC_Mode = (byte)(MC_MODE_CMD.APM_REPTILE);
                    newTaskID = ++newTaskID;

                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:

                    // Resets mre but keeps tPage, so a later OPEN only has to set mre again.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        #endregion pageCmd

        #region pageThread


        /// <summary>
        /// Writes one record into row writeAddr of the active connection's send buffer, then
        /// advances writeAddr. Bytes 2, 6 and 7 of the row are not written here and keep whatever
        /// the row held before.
        /// </summary>
        public override void PageThread_Proc()
        {
            // While conn_index is -1 nothing is queued and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(MC_MODE_CMD.APM_REPTILE);
                // Speed is written low byte first: 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ApmReptileSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each ApmReptileColor read builds another brush from the stored channels, so
                // bytes 9–11 cost three brush allocations.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                // Increment, then wrap on the next line, keeps writeAddr in 0..511: 511 becomes
                // 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
        #endregion pageThread
    }
}
