/*
 * Keeps the speed setting of one gradient lighting mode and copies it into rows of the active
 * connection's send buffer. StreamSpeed reads and writes speed1 of mixCircle.apmGradient on
 * NavigationViewModel.Instance, and bumps newTaskID only when the value changes. OPEN starts the
 * page thread once, sets mre, switches MC_Mode to APM_GRADIENT and enables the page, while CLOSE
 * resets mre and disables it. PageThread_Proc writes fixed header bytes and the speed into the
 * current row, then advances the write position.
 */
using System;

using Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Created lazily on the first read of Instance. The setter can replace it with another
        /// object.
        /// </summary>
        private static MC_ApmGradientViewModel _instance;

        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmGradientViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so 65536 is stored as 0 and 65537 as 1.
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override Boolean PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names match case-insensitively. An unknown name makes Enum.Parse throw, and a
            // parameter that is not a string fails the cast.
            MC_ApmGradientPageCmd cmdindex = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (String)parameter, true);

            switch (cmdindex)
            {
                case MC_ApmGradientPageCmd.OPEN:

                    // The page thread is created only while tPage is null, so reopening reuses it.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }

                    this.mre.Set();

                    // This page sets MC_Mode, whereas the MB_ pages set MB_Mode.
                    NavigationViewModel.Instance.MC_Mode = (Byte)MC_MODE_CMD.APM_GRADIENT;

                    ++this.newTaskID;

                    IsEnabled = true;

                    break;

                case MC_ApmGradientPageCmd.CLOSE:

                    // CLOSE leaves StreamSpeed and MC_Mode unchanged. It only resets mre and
                    // disables the page.
                    this.mre.Reset();

                    IsEnabled = false;

                    break;

            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes bytes 0, 1 and 3 as fixed values and bytes 4 and 5 as the speed, low byte
                // first: 1000 (0x03E8) gives 0xE8 then 0x03. Byte 2 and every later byte keep the
                // row's old contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(StreamSpeed >> 8);
                // The write position wraps modulo 512, so after row 511 the next write reuses row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
