/*
 * Ties a speed-only page to the apmStream record in NavigationViewModel.Instance.mixCircle, so the
 * shown speed is always the shared stored value. OPEN starts the page thread if none exists, sets
 * mre, switches MC_Mode to APM_STREAM and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc queues a report row holding only the fixed header bytes and the speed.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private static MC_ApmStreamViewModel _instance;
        /// <summary>
        /// A lazy singleton. The public setter may replace it, and null forces a fresh instance on
        /// the next read.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_ApmStreamViewModel();

                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Setting casts to UInt16, so 70000 is stored as 4464; newTaskID advances only when the
        /// stored speed changes.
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
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        #region Func
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(((int)NaviEnum.MC_ApmStream).ToString());
        }

        //子界面指令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A digit string also parses, and a value that is neither OPEN
            // nor CLOSE falls through untouched.
            switch ((MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        // tPage is only checked, never cleared on CLOSE, so one thread serves
                        // every later OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        ++newTaskID;

                        IsEnabled = true;
                    }
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion Func

        #region Others
        public override void PageThread_Proc()
        {
            // Skipped when conn_index is -1. This page writes no colour bytes, only bytes 0, 1, 3,
            // 4 and 5 of the row.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(2);
                // Speed is little-endian: 1000 (0x03E8) becomes 0xE8 in byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // The remainder keeps the write index between 0 and 511, wrapping to 0 after the
                // last row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion Others
    }
}
