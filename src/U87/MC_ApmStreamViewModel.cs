/*
 * Edits the apmStream speed kept in NavigationViewModel.Instance.mixCircle and sends it through
 * rows of the current connection's HID send buffer. StreamSpeed reads and writes that shared
 * record, so the view model holds no copy of it. OPEN starts the page thread once, sets mre,
 * selects MC_MODE_CMD.APM_STREAM and enables the page; CLOSE resets mre and disables it. Each
 * PageThread_Proc run writes one row with the mode value and speed, then advances writeAddr modulo
 * 512.
 */
namespace RenraDex.Keyboard.U87
{
    #region Using

    using Helpers;
    using System;

    #endregion Using

    public class MC_ApmStreamViewModel : ViewModelBase
    {
        #region Construction

        public MC_ApmStreamViewModel()
        {



        }
        #endregion Construction
        #region Singleton

        /// <summary>
        /// Created on first read when _Instance is null; assigning null through the setter forces a
        /// fresh one on the next read.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (MC_ApmStreamViewModel._Instance == null)
                {
                    MC_ApmStreamViewModel._Instance = new MC_ApmStreamViewModel();
                }
                return MC_ApmStreamViewModel._Instance;
            }
            set { MC_ApmStreamViewModel._Instance = value; }
        }

        private static MC_ApmStreamViewModel _Instance = null;

        #endregion Singleton

        #region Property
        /// <summary>
        /// Values are truncated to 16 bits on store, e.g. 65537 becomes 1; the comparison uses the
        /// untruncated int, and newTaskID moves only when it differs.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Command Behavior

        /// <summary>
        /// Hands a StringTable entry to PageCmd; it must parse, ignoring case, as an
        /// MC_ApmStreamPageCmd name, or Enum.Parse in PageCmd_Execute throws.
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

            switch ((MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        // Because CLOSE never clears tPage, only the first OPEN calls
                        // PageThreadInit.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        newTaskID++;

                        this.IsEnabled = true;
                        break;
                    }
                case MC_ApmStreamPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                // Parsed members other than OPEN and CLOSE fall here and change nothing.
                default:
                    break;
            }

        }

        #endregion Command Behavior
        /// <summary>
        /// Skipped while conn_index is -1. Only bytes 0, 1, 3, 4 and 5 of the row are written; the
        /// rest keep earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                // Low byte then high byte: a speed of 1000 gives 232 and 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
