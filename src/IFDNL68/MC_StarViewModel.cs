/*
 * Exposes the star lighting speed for binding, keeps it in
 * NavigationViewModel.Instance.mixCircle.star, and queues it for the connected device. OPEN
 * creates the page thread on first use, sets mre, selects STAR as MC_Mode and enables the page,
 * and CLOSE resets mre and disables it. Each PageThread_Proc call writes at most one row of the
 * 512-row send buffer and then advances the write position.
 */
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        private static MC_StarViewModel _instance;

        /// <summary>
        /// Built on first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StarViewModel();
                }

                return _instance;
            }
            set => _instance = value;
        }

        #region 页面属性
        /// <summary>
        /// The speed is stored as a ushort, so -1 becomes 65535. newTaskID is incremented only when
        /// the stored value changes.
        /// </summary>
        public int StarSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.star.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region 页面命令
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter fails the cast.
            MC_StarPageCmd eStatus = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (String)parameter, true);

            switch (eStatus)
            {
                case MC_StarPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case MC_StarPageCmd.CLOSE:
                    {
                        // Leaves MC_Mode and the stored speed as they are.
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes nothing while conn_index is -1. Bytes 2 and 6 onward are left as the row already
        /// held them.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // The mode byte is fixed at 6 here rather than read from MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // The speed goes in little-endian: 513 (0x0201) gives byte 4 = 0x01 and byte 5 =
                // 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // The write position wraps modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
