/*
 * Holds the APM stream speed for a WPF page and queues it to the connected device. StreamSpeed
 * lives in the apmStream entry of NavigationViewModel.Instance.mixCircle, and changing it
 * increments newTaskID. OPEN starts the page thread the first time, sets mre and selects
 * APM_STREAM. CLOSE resets mre and clears IsEnabled. PageThread_Proc writes a row carrying only
 * mode and speed.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U98;
using System;
using System.Windows;

namespace RenraDex.Keyboard.U98
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private static MC_ApmStreamViewModel _instance;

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
		/// 速度滑块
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
                    // Values outside the ushort range wrap, so 65536 becomes 0.
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }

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
            // Matching ignores case. A parameter that is not a string, or that names no member,
            // throws.
            switch (((MC_ApmStreamPageCmd)(Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))))
            {
                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MC_ApmStreamPageCmd.OPEN:
                    if (tPage == null)
                    {
                        // Runs only while tPage is null, so reopening reuses the existing thread.
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ref USBLib.UsbDevice.DataBuffer sendData = ref NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf;

                // No colour bytes are written for this mode, so bytes from 8 onward keep whatever
                // the row held before.
                sendData.data[sendData.writeAddr, 0] = 0x08;
                sendData.data[sendData.writeAddr, 1] = 0x0B;

                sendData.data[sendData.writeAddr, 3] = (byte)MC_MODE_CMD.APM_STREAM;
                //速度
                sendData.data[sendData.writeAddr, 4] = (byte)StreamSpeed;
                // The speed is split low byte first: 513 gives 1 in byte 4 and 2 in byte 5.
                sendData.data[sendData.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                sendData.writeAddr++;
                // Wraps the write position at 512 rows.
                sendData.writeAddr %= 512;
            }
        }

    }
}
