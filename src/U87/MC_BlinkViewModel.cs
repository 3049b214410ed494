/*
 * Lets the blink effect's speed, colour and custom-RGB flag be edited in
 * NavigationViewModel.Instance.mixCircle.blink and queues them as rows in the active connection's
 * HID send buffer. The properties go straight to that shared record and bump newTaskID on writes.
 * OPEN starts the page thread on first use, sets mre, selects MC_MODE_CMD.BLINK and enables the
 * page; CLOSE resets mre and clears IsEnabled. PageThread_Proc puts 8 in byte 3 plus the speed,
 * flag and colour into the row at writeAddr and steps writeAddr modulo 512.
 */
namespace RenraDex.Keyboard.U87
{
    #region Using

    using Helpers;
    using System;

    #endregion Using

    public class MC_BlinkViewModel : ViewModelBase
    {
        #region Construction

        /// <summary>
        /// Instances made here rather than through Instance still edit the same blink record, since
        /// every property goes through NavigationViewModel.Instance.
        /// </summary>
        public MC_BlinkViewModel()
        {



        }
        #endregion Construction
        #region Singleton

        /// <summary>
        /// Lazily created on the first read; the setter can swap in another instance or null.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (MC_BlinkViewModel._Instance == null)
                {
                    MC_BlinkViewModel._Instance = new MC_BlinkViewModel();
                }
                return MC_BlinkViewModel._Instance;
            }
            set { MC_BlinkViewModel._Instance = value; }
        }

        private static MC_BlinkViewModel _Instance = null;

        #endregion Singleton

        #region Property
        /// <summary>
        /// Stored as (ushort)value, so 65536 becomes 0 and 300 stays 300; newTaskID moves only when
        /// the int differs from the stored speed.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// A new brush with full alpha is built on every read; the setter ignores alpha and writes
        /// r, g and b only when one of them differs.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// No change check here, so assigning the same flag still bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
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

        public override void PageCmd_Execute(object parameter)
        {

            // Parsing ignores case; parameter must be a string, and null or an unknown name throws
            // from Enum.Parse.
            switch ((MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        // Each mode page sets MC_Mode on OPEN, so opening this page replaces the
                        // mode chosen by another.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MC_BlinkPageCmd.CLOSE:
                    {
                        // CLOSE keeps tPage and the stored settings, so a later OPEN only sets mre
                        // again.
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
        /// Writes nothing while conn_index is -1. Bytes 2, 6 and 7 of the row are left as they
        /// were.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // Speed is split little-endian: 513 gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BlinkColor.Color.B;
                // writeAddr advances only after the whole row is written; 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
