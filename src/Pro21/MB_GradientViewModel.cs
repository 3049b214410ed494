/*
 * Exposes the gradient lighting mode's single speed, stored in
 * NavigationViewModel.Instance.mixButtom.gradient.speed1. OPEN calls PageThreadInit(30) only while
 * tPage is null, sets mre, selects MB_MODE_CMD.GRADIENT, bumps newTaskID and sets IsEnabled. CLOSE
 * resets mre and clears IsEnabled. PageThread_Proc writes the mode and speed into bytes 0–4 of one
 * row of the active connection's send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro21
{
    public class MB_GradientViewModel : ViewModelBase
    {
        private static MB_GradientViewModel instance = null;
        /// <summary>
        /// Created on the first read. The setter swaps the shared object, and null makes the next
        /// read build a new one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Backed by a ushort, so the setter's cast truncates values above 65535 (65536 becomes 0).
        /// newTaskID rises only on a real change.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
       
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading reuses the OPEN path of PageCmd, so loading and an explicit OPEN behave the
            // same.
            PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter fails the cast.
            var p = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (p)
            {
                case MB_GradientPageCmd.OPEN://打开后修改相关参数 模式等
                    // PageThreadInit(30) is skipped once tPage is set, so repeated OPENs only call
                    // mre.Set() again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of −1 means no active connection, and no row is written then.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 carries mixButtom.mode, where the breath model writes a fixed 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is sent little-endian: 300 (0x012C) gives byte 3 = 44 and byte 4 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                // The row is complete before writeAddr moves. The modulo keeps it within 0–511, so
                // 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
