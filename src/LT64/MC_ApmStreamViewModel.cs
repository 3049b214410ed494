/*
 * Keeps the apmStream speed in the shared mixCircle settings of NavigationViewModel.Instance and
 * queues it for the connected device. The StreamSpeed setter writes straight into that shared
 * object and increments newTaskID when the value changes. OPEN starts the page thread once and
 * selects APM_STREAM as MC_Mode; CLOSE calls mre.Reset and disables the page. PageThread_Proc
 * writes a speed-only report into the next row of the active connection's 512-row send ring.
 */
using Helpers;
using System;

using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.LT64
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private static MC_ApmStreamViewModel _instance;

        /// <summary>
        /// The first read creates the shared instance; setting it to null makes the next read
        /// create another.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmStreamViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The setter casts to ushort and keeps the low 16 bits, so 65536 becomes 0. It increments
        /// newTaskID only on a real change.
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


 

        /// <summary>
        /// Sends OPEN as a string through PageCmd, so loading takes the same parsing path as an
        /// explicit command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_ApmStreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)System.Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // Only the first OPEN creates the thread; after a CLOSE, an OPEN reuses it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        /// <summary>
        /// 页面线程执行函数
        /// </summary>
        public override void PageThread_Proc()
        {
            // Skipped when conn_index is -1. The report carries only bytes 0, 1, 3, 4 and 5; byte
            // 2 and bytes 6 onward are not written here and keep the row's earlier contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                // Low byte then high byte: speed 1000 (0x03E8) gives 0xE8 then 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}
