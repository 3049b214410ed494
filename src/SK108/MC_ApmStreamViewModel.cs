/*
 * Keeps one speed value for a light-ring mode and sends it to the device as reports. The value is
 * held in NavigationViewModel.Instance.mixCircle.apmStream, and a changed value bumps newTaskID.
 * OPEN starts the page thread the first time, sets mre and makes APM_STREAM the current MC_Mode.
 * PageThread_Proc writes the mode number and speed into the next slot of the connected device's
 * send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK108
{
    //模式
    /// <summary>
    /// Settings page for the light-ring stream mode. It has only a speed setting, and the
    /// background loop queues it as a report with mode byte 2.
    /// </summary>
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        static MC_ApmStreamViewModel _Instance;
        /// <summary>
        /// Created lazily on first access. Assigning null through the setter makes the next read
        /// build a new instance.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmStreamViewModel();
                }
                return _Instance;
            }

            set { _Instance = value; }
        }
        //速度
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    // The cast truncates to 16 bits, so 65537 is stored as 1. An unchanged value
                    // leaves newTaskID alone.
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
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

            // Parsing ignores case. A null parameter or an unknown command name throws instead of
            // reaching the switch.
            MC_ApmStreamPageCmd che = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), type, true);

            switch (che)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the thread. CLOSE keeps tPage, so later
                        // OPENs just set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // Makes this page's mode the current one in NavigationViewModel, and the
                        // newTaskID bump that follows marks a change.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;

                        newTaskID++;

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

        //线程
        public override void PageThread_Proc()
        {
            // If no connection is selected (conn_index -1), no slot is filled.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are fixed at 8 and 11, and byte 3 carries mode number 2. Byte 2 is
                // skipped and keeps its previous content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                // Little-endian speed: 513 becomes 1 here and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Steps to the next slot, wrapping at 512 so the index stays in 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
