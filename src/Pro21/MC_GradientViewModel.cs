/*
 * Exposes the gradient speed kept in NavigationViewModel.Instance.mixCircle.gradient as a bindable
 * property. PageCmd OPEN creates the page thread once, sets mre, marks GRADIENT as the current
 * MC_Mode and increments newTaskID. PageThread_Proc writes one row for the selected device into
 * its circular send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_GradientViewModel : ViewModelBase
    {
        private static MC_GradientViewModel _instance;
        /// <summary>
        /// Lazily created shared instance. A set replaces it, and null forces a fresh one on the
        /// next read.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_GradientViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Stored as UInt16, so values outside 0–65535 wrap (65536 is stored as 0). newTaskID is
        /// incremented only on a real change.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            // Opens through PageCmd so that loading and an explicit OPEN take the same path.
            PageCmd.Execute(Convert.ToString((int)MC_GradientPageCmd.OPEN));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    // Creates the page thread only on the first open; later opens just set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Close resets mre and disables the page, but keeps the thread and the stored
                // speed.
                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Without a selected connection (index -1) nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Column 3 is copied from the shared MC_Mode, which OPEN set to
                // MC_MODE_CMD.GRADIENT. Any later change to MC_Mode is what gets sent.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first: a speed of 0x0102 writes 2 at column 4 and 1 at column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // Advances the write row modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
