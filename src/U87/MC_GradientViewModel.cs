/*
 * Edits the gradient speed in NavigationViewModel.Instance.mixCircle.gradient and sends it through
 * rows of the active connection's HID send buffer. GradientSpeed works on that shared record and
 * bumps newTaskID on change. OPEN initialises the page thread once, sets mre, selects
 * MC_MODE_CMD.GRADIENT and enables the page; CLOSE resets mre and disables it. Unlike pages with a
 * fixed mode byte, PageThread_Proc copies the current MC_Mode into byte 3.
 */
namespace RenraDex.Keyboard.U87
{
    #region Using

    using Helpers;
    using System;

    #endregion Using

    public class MC_GradientViewModel : ViewModelBase
    {
        #region Construction

        public MC_GradientViewModel()
        {



        }
        #endregion Construction
        #region Singleton

        /// <summary>
        /// Created on the first read while _Instance is null; the setter replaces or clears it.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (MC_GradientViewModel._Instance == null)
                {
                    MC_GradientViewModel._Instance = new MC_GradientViewModel();
                }
                return MC_GradientViewModel._Instance;
            }
            set { MC_GradientViewModel._Instance = value; }
        }

        private static MC_GradientViewModel _Instance = null;

        #endregion Singleton

        #region Property
        /// <summary>
        /// Stored truncated to 16 bits, so 65535 stays and 65536 becomes 0; the change test
        /// compares the untruncated int.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Command Behavior

        /// <summary>
        /// The StringTable string passed to PageCmd must parse, case-insensitively, as an
        /// MC_GradientPageCmd name, or PageCmd_Execute throws.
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

            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN:
                    {
                        // CLOSE never clears tPage, so PageThreadInit runs only on the first OPEN.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                        newTaskID++;

                        this.IsEnabled = true;
                        break;
                    }
                case MC_GradientPageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled change; speed and MC_Mode stay as they were.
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
        /// Nothing is written while conn_index is -1; byte 2 and everything from byte 6 on keep the
        /// row's earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // MC_Mode is set by every mode page, so if another page has since set it, that
                // page's mode value goes out here instead of GRADIENT.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte then high byte: a speed of 600 gives 88 and 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.GradientSpeed >> 8);
                // writeAddr moves on only after the row is filled, wrapping 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
