/*
 * Binds the speed of NavigationViewModel.Instance.mixCircle.apmGradient and has its page thread
 * write it as one row into the HID send buffer of the connection chosen by conn_index. The setter
 * stores the speed and bumps newTaskID. OPEN starts the page thread once, calls mre.Set() and sets
 * MC_Mode rather than MB_Mode. CLOSE calls mre.Reset() and clears IsEnabled.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel _Instance;
        /// <summary>
        /// Built lazily, and rebuilt on the next read after null is assigned.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmGradientViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public int StreamSpeed
        {
            // Despite its name, StreamSpeed reads and writes mixCircle.apmGradient.speed1, not any
            // stream setting.
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                // The value is compared as int before the ushort cast, so setting 65540 counts as
                // a change and stores 4.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region 页面控制指令

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Lan.Instance["16800"]);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Requires a string naming an MC_ApmGradientPageCmd member, matched without regard to
            // case; anything else throws.
            MC_ApmGradientPageCmd param = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (param)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // tPage survives CLOSE, so reopening only calls mre.Set().
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // CLOSE does not change MC_Mode back.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// 页面线程
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)//HID键盘设备已连接
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // Byte 1 is 0x0B here, where the MB_ pages in this namespace use 0x05. Byte 3 is
                // fixed at 0x01, and byte 2 is not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // The speed goes in bytes 4–5, low byte first: 258 (0x0102) gives 0x02 then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advance and wrap the write index at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
