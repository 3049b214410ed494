/*
 * Lets a page edit the speed stored in NavigationViewModel.Instance.mixCircle.apmGradient and,
 * while the page is open, queues that speed into the connected device's send buffer.
 * PageCmd_Execute with OPEN creates the page thread on first use, sets mre, sets the shared
 * MC_Mode to 0x01 and bumps newTaskID. CLOSE resets mre and clears IsEnabled. PageThread_Proc
 * fills one row of the send buffer with fixed bytes, the speed and a column-3 value equal to
 * MC_Mode, then advances the write position.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel _Instance = null;
        /// <summary>
        /// Built on first read. The setter replaces the shared instance, and setting null makes the
        /// next read build a new one.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_ApmGradientViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }

        #region Properties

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
                    // The int is cast to ushort, so only 0 to 65535 is kept: 70000 is stored as
                    // 4464.
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    // newTaskID is bumped only when the stored speed actually changes.
                    newTaskID++;
                }
            }
        }

        #endregion //Properties

        #region Method declaration
        public override void LoadedCmd_Execute(object parameter)
        {
            // PageThreadCmd.OPEN is passed as its name and parsed into MC_ApmGradientPageCmd, so
            // both enums need a member named OPEN.
            PageCmd.Execute(PageThreadCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" works too. A name with no matching member throws,
            // and a non-string parameter fails the cast.
            MC_ApmGradientPageCmd e = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (e)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // The thread is built once. Later OPENs reuse it and only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = 0x01;
                    newTaskID++;
                    IsEnabled = true; break;

                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;  break;
            }
        }
        #endregion  //Method declaration

        #region Thread declaration

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // The speed is written low byte first: 300 (0x012C) puts 0x2C in column 4 and 0x01
                // in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr runs round a 512-row ring: from 511 it becomes 512 and then 0, so a
                // row is written over after 512 more rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion  //Thread declaration
    }
}
