/*
 * Stores breath effect settings (speed, colour, custom-RGB flag) in
 * NavigationViewModel.Instance.mixCircle.breath and turns them into rows of the current
 * connection's HID send buffer. Property setters write that record and raise newTaskID, so the
 * view model holds no copy of the settings. Opening through PageCmd_Execute creates the page
 * thread only once, sets mre, makes MC_MODE_CMD.BREATH the current MC_Mode and enables the page;
 * closing resets mre and disables it. PageThread_Proc fills the row at writeAddr, with byte 3 set
 * to 3, and advances writeAddr modulo 512.
 */
namespace RenraDex.Keyboard.U87
{
    #region Using

    using Helpers;
    using System;

    #endregion Using

    public class MC_BreathViewModel : ViewModelBase
    {
        #region Construction

        public MC_BreathViewModel()
        {



        }
        #endregion Construction
        #region Singleton

        /// <summary>
        /// _Instance is created on demand by the getter; the setter overwrites it, and null leads
        /// to a fresh instance on the next read.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (MC_BreathViewModel._Instance == null)
                {
                    MC_BreathViewModel._Instance = new MC_BreathViewModel();
                }
                return MC_BreathViewModel._Instance;
            }
            set { MC_BreathViewModel._Instance = value; }
        }

        private static MC_BreathViewModel _Instance = null;

        #endregion Singleton

        #region Property
        /// <summary>
        /// The speed is kept as a 16-bit truncation of value, e.g. 66000 is stored as 464;
        /// newTaskID rises only when the int differs from what is stored.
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
        /// Reads return a new fully opaque brush each time. Writes compare red, green and blue
        /// only, so changing alpha alone does nothing; a null brush throws when value.Color is
        /// read.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Every assignment bumps newTaskID, even with the same flag.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region Command Behavior

        /// <summary>
        /// Runs PageCmd with a StringTable string that must name an MC_BreathPageCmd member, in any
        /// case, for the parse in PageCmd_Execute to succeed.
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

            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN:
                    {
                        // Only the first OPEN calls PageThreadInit, since nothing here resets
                        // tPage to null.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                        newTaskID++;

                        this.IsEnabled = true;
                        break;
                    }
                case MC_BreathPageCmd.CLOSE:
                    {
                        // CLOSE leaves MC_Mode and the stored breath settings as they are.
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
        /// No row is written while conn_index is -1. Bytes 2, 6 and 7 are untouched and keep the
        /// row's earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // Low byte first: a speed of 258 puts 2 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read calls the BreathColor getter again, building a new brush from
                // the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BreathColor.Color.B;
                // The modulo wraps writeAddr from 511 back to 0, so rows are reused in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
