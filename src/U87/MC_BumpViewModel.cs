/*
 * Handles the bump effect: speed, colour and custom-RGB flag live in
 * NavigationViewModel.Instance.mixCircle.bump and are sent as rows of the current connection's HID
 * send buffer. The properties read and write that record directly and raise newTaskID when they
 * write. An OPEN command initialises the page thread on first use, sets mre, switches MC_Mode to
 * MC_MODE_CMD.BUMP and enables the page, while CLOSE resets mre and disables it. PageThread_Proc
 * writes byte 3 as 11 along with speed, flag and colour, then moves writeAddr on modulo 512.
 */
namespace RenraDex.Keyboard.U87
{
    #region Using

    using Helpers;
    using System;

    #endregion Using

    public class MC_BumpViewModel : ViewModelBase
    {
        #region Construction

        public MC_BumpViewModel()
        {



        }
        #endregion Construction
        #region Singleton

        /// <summary>
        /// The getter builds an instance only while _Instance is null; a value set here, including
        /// null, replaces it.
        /// </summary>
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (MC_BumpViewModel._Instance == null)
                {
                    MC_BumpViewModel._Instance = new MC_BumpViewModel();
                }
                return MC_BumpViewModel._Instance;
            }
            set { MC_BumpViewModel._Instance = value; }
        }

        private static MC_BumpViewModel _Instance = null;

        #endregion Singleton

        #region Property
        /// <summary>
        /// (ushort)value keeps the low 16 bits, so -2 is stored as 65534; the inequality test is on
        /// the int before truncation.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Every get returns a new opaque brush; the setter checks only R, G and B, so alpha is
        /// dropped, and null throws.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BumpColor
        {
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Writes without comparing, so even an unchanged flag raises newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region Command Behavior

        /// <summary>
        /// Goes through PageCmd with a StringTable string, which PageCmd_Execute parses
        /// case-insensitively as MC_BumpPageCmd; an entry that names no member throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(StringTable.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            // A non-string parameter throws InvalidCastException, and null throws from Enum.Parse.
            switch ((MC_BumpPageCmd)Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true))
            {
                case MC_BumpPageCmd.OPEN:
                    {
                        // tPage is never cleared by CLOSE, so PageThreadInit runs once and later
                        // opens just set mre.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        // Switching MC_Mode here overrides whichever mode page was opened before.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MC_BumpPageCmd.CLOSE:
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
        public override void PageThread_Proc()
        {
            // Skipped when conn_index is -1. Only bytes 0, 1, 3, 4, 5 and 8 to 11 of the row are
            // set; bytes 2, 6 and 7 keep old contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 11;
                // Two bytes, low first: a speed of 1024 gives 0 and 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BumpSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each colour byte comes from a separate BumpColor read, building a brush from the
                // stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BumpColor.Color.B;
                // Advancing after the row is complete leaves writeAddr on the next row; 511 wraps
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
