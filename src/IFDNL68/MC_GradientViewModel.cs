/*
 * Exposes the gradient lighting speed for binding, keeps it in
 * NavigationViewModel.Instance.mixCircle.gradient, and queues it for the connected device. OPEN
 * creates the page thread on first use, sets mre, selects GRADIENT as MC_Mode and enables the
 * page, and CLOSE resets mre and disables it. Each PageThread_Proc call writes at most one row of
 * the device's 512-row send buffer and then advances its write position.
 */
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        private static MC_GradientViewModel _instance;

        /// <summary>
        /// Built on first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_GradientViewModel();
                }

                return _instance;
            }
            set => _instance = value;
        }

        #region 页面属性
        /// <summary>
        /// The speed is stored as a ushort, so out-of-range values wrap (65536 becomes 0).
        /// newTaskID is incremented only when the stored value differs from the new one.
        /// </summary>
        public int GradientSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.gradient.speed1;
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
            MC_GradientPageCmd eStatus = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (String)parameter, true);

            switch (eStatus)
            {
                case MC_GradientPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread; later OPENs only set mre
                        // again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case MC_GradientPageCmd.CLOSE:
                    {
                        // Leaves MC_Mode and the stored speed as they are.
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes nothing while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is read from MC_Mode, which OPEN set to GRADIENT. If MC_Mode is changed
                // elsewhere before this runs, the new value is sent instead.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // The speed goes in little-endian: 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5 =
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // The write position wraps modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
