/*
 * Holds one shared view model whose only setting, StreamSpeed, is read from and written to speed1
 * of apmGradient inside NavigationViewModel.Instance.mixCircle, so the value lives in that shared
 * object rather than here. Page commands arrive as strings. OPEN starts the page thread once, sets
 * mre, selects APM_GRADIENT as MC_Mode and bumps newTaskID. CLOSE resets mre and disables the
 * page. PageThread_Proc turns the current speed into one record in the connected device's 512-slot
 * send ring.
 */
using System;

namespace RenraDex.Keyboard.SK75
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; assigning null through the setter makes the next
        /// read build a fresh one.
        /// </summary>
        private static MC_ApmGradientViewModel instance = null;
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmGradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                // The int is compared with the stored ushort, so newTaskID is bumped only on a
                // real change.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    // The cast wraps values outside 0..65535, so 70000 is stored as 4464 and -1 as
                    // 65535. The getter therefore always returns 0..65535.
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #region Page Cmd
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
            // Parsing ignores case, so "open" or "Close" match. An unknown name throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            MC_ApmGradientPageCmd mfpc = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (mfpc)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // The thread is created only on the first OPEN. CLOSE does not clear
                        // tPage, so a later OPEN reuses the same thread.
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

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is selected, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the two-dimensional data array: bytes 0, 1 and 3 are
                // fixed, and bytes 4 and 5 are the speed's low and high byte. For example, 300
                // (0x012C) gives 0x2C at byte 4 and 0x01 at byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advancing and then wrapping at 512 makes slot 511 followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
