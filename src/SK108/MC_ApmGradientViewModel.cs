/*
 * Keeps the speed setting for one light-ring mode and turns it into device reports. The speed is
 * stored in the shared NavigationViewModel.Instance.mixCircle.apmGradient record, not in this
 * object, so any code reading that record sees the same value. OPEN starts the page thread once,
 * sets mre, selects APM_GRADIENT as MC_Mode and bumps newTaskID. PageThread_Proc then writes one
 * report slot into the connected device's send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK108
{
    //模式
    /// <summary>
    /// Settings page for the light-ring apmGradient mode. It holds speed only, and queues it with
    /// mode byte 1.
    /// </summary>
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        static MC_ApmGradientViewModel _Instance;
        /// <summary>
        /// Built lazily on first read. The public setter lets other code replace the shared
        /// instance, and a null assignment makes the next read build a fresh one.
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

            set { _Instance = value; }
        }
        //速度
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464. newTaskID
                    // moves only when the stored value really differs.
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        //命令集//测试
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        //命令行为
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            string type = parameter as string;

            // The name is matched case-insensitively, so "open" works as well as "OPEN". A null or
            // unknown name makes Enum.Parse throw.
            MC_ApmGradientPageCmd che = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), type, true);

            switch (che)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // The thread is created only while tPage is null. CLOSE leaves tPage set,
                        // so a later OPEN reuses the thread and only sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;

                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        //线程
        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are fixed at 8 and 11, and byte 3 carries mode number 1. Byte 2 is
                // never written here and keeps whatever the slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                // The speed goes out low byte first: 300 gives 44 here and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The index moves to the next slot and wraps at 512, so after slot 511 the next
                // report lands in slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
