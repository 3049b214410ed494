/*
 * Exposes the speed of the mixCircle apmStream effect and copies it into a row of the connected
 * device's send buffer. The speed is kept in NavigationViewModel.Instance, not in this class.
 * Changes bump newTaskID. OPEN makes the page thread if it is missing, sets mre and selects
 * MC_Mode 0x02. PageThread_Proc writes a row tagged 0x02 with the speed. CLOSE resets mre and
 * clears IsEnabled.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.IFD68
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on first read of Instance; callers may also assign it.
        /// </summary>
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
            set { _instance = value; }
        }
        /// <summary>
        /// Wraps apmStream.speed1. The setter casts to UInt16, so values above 65535 wrap, for
        /// example 65540 is stored as 4. newTaskID moves only on an actual change.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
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
            // The command name is parsed without regard to case. Bad names throw
            // ArgumentException, and non-string parameters throw InvalidCastException.
            MC_ApmStreamPageCmd e = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);

            switch (e)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // The thread is created once; later OPENs only set mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // 0x02 pairs with byte 3 of the row that PageThread_Proc writes.
                    NavigationViewModel.Instance.MC_Mode = 0x02;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // conn_index -1 stands for no connected device, so the buffer is left alone.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes 0x08, 0x0b and 0x02 in bytes 0, 1 and 3. The speed goes little-endian
                // into bytes 4 and 5, so 258 (0x0102) gives 0x02 and then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Steps writeAddr forward through the 512-row ring, turning 511 into 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; // Only For This HidDevice
            }
        }

    }
}
