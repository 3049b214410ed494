/*
 * Keeps the apm_reptile lighting settings in NavigationViewModel.Instance.mixCircle editable and
 * packs them into the HID send buffer of the current connection. The properties hold no state of
 * their own: they read and write that shared record directly and bump newTaskID on changes. An
 * OPEN command starts the page thread once, sets mre, switches MC_Mode to APM_REPTILE and enables
 * the page, while CLOSE only resets mre and disables it. PageThread_Proc writes one row with
 * speed, custom-RGB flag and colour, then advances writeAddr modulo 512.
 */
namespace RenraDex.Keyboard.U87
{
    #region Using

    using Helpers;
    using System;

    #endregion Using

    public class MC_ApmReptileViewModel : ViewModelBase
    {
        #region Construction

        public MC_ApmReptileViewModel()
        {



        }
        #endregion Construction
        #region Singleton

        /// <summary>
        /// Built on the first read while _Instance is null; the setter replaces it, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (MC_ApmReptileViewModel._Instance == null)
                {
                    MC_ApmReptileViewModel._Instance = new MC_ApmReptileViewModel();
                }
                return MC_ApmReptileViewModel._Instance;
            }
            set { MC_ApmReptileViewModel._Instance = value; }
        }

        private static MC_ApmReptileViewModel _Instance = null;

        #endregion Singleton

        #region Property
        /// <summary>
        /// The setter stores value truncated to 16 bits, so 70000 is kept as 4464 and -1 as 65535;
        /// the change test runs on the untruncated int, so newTaskID moves only when that int
        /// differs from the stored speed.
        /// </summary>
        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b; the setter compares only
        /// those channels, so an alpha-only change is ignored, and a null brush throws on
        /// value.Color.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ApmReptileColor
        {
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Writes and bumps newTaskID on every assignment, even when the flag is unchanged, unlike
        /// speed and colour.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region Command Behavior

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(StringTable.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// parameter must be a string naming an MC_ApmReptilePageCmd member, matched without regard
        /// to case; a non-string throws InvalidCastException, and null or an unknown name makes
        /// Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {

            switch ((MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true))
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // tPage stays set after CLOSE, so PageThreadInit runs only on the first
                        // OPEN and later opens just set mre again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }

        }

        #endregion Command Behavior
        /// <summary>
        /// Does nothing while conn_index is -1; otherwise fills the row at writeAddr. Bytes 2, 6
        /// and 7 are never written here and keep what that row already held.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                // Speed goes out low byte first: 300 gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.ApmReptileColor.Color.B;
                // Advancing only after the row is filled leaves writeAddr on the next row to fill;
                // the modulo turns 511 into 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
