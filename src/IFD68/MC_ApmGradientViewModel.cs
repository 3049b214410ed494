/*
 * Exposes the speed of the mixCircle apmGradient effect and, for the connected device, writes that
 * speed into the device's send ring buffer. The speed is stored in NavigationViewModel.Instance
 * rather than in this class, so every reader shares one value. OPEN creates the page thread once,
 * sets mre and selects MC_Mode 0x01. PageThread_Proc builds a row whose byte 3 repeats that 0x01.
 * CLOSE resets mre and disables the page.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.IFD68
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read; the public setter lets a caller swap in another instance.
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
            set { _instance = value; }
        }

        /// <summary>
        /// Holds no copy of its own; it reads and writes apmGradient.speed1 directly. The setter
        /// compares before casting and then stores (UInt16)value, so a value out of range wraps:
        /// 70000 is stored as 4464 (70000 - 65536). Only a real change bumps newTaskID.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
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
            // The parse ignores case, so "open" and "OPEN" both match. An unknown name throws
            // ArgumentException, and a parameter that is not a string throws InvalidCastException.
            MC_ApmGradientPageCmd e = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);

            switch (e)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // The page thread is built only on the first OPEN. Later opens reuse it and
                    // only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // 0x01 matches the byte 3 that PageThread_Proc writes for this effect.
                    NavigationViewModel.Instance.MC_Mode = 0x01;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected, so no row is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row at writeAddr as follows: byte 0 = 0x08, byte 1 = 0x0b, byte 3 =
                // 0x01, and the speed little-endian in bytes 4 and 5. For example, 300 (0x012C)
                // gives 0x2C, then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Moves to the next row and wraps at 512 rows, so index 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; // Only For This HidDevice
            }
        }
    }
}
