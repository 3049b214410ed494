/*
 * Keeps the speed of the gradient lighting mode in the shared mixCircle.apmGradient record and,
 * while the page is open, queues it as one row of the connected device's send ring. StreamSpeed
 * reads and writes that record directly, so the model holds no copy of its own. OPEN calls
 * PageThreadInit(30) once, sets mre, switches MC_Mode to APM_GRADIENT and bumps newTaskID, and
 * CLOSE resets mre. PageThread_Proc fills the row at writeAddr and then advances writeAddr.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace RenraDex.Keyboard.M75F
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        //单例
        private static MC_ApmGradientViewModel _instance = null;

        /// <summary>
        /// The getter creates the model on first read, and assigning the setter replaces the model
        /// that every later read returns.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get { if (_instance == null) { _instance = new MC_ApmGradientViewModel(); } return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// The backing field speed1 is a ushort, so the setter's cast wraps input that is out of
        /// range: -1 is stored as 65535 and 70000 as 4464. newTaskID is bumped only when the stored
        /// value differs from the int passed in.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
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
            MC_ApmGradientPageCmd new_pageCmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (new_pageCmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // PageInit runs only while tPage is null, so a second OPEN does not call
                    // PageThreadInit again once tPage has been set.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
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
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                // Bytes 0, 1 and 3 of the row at writeAddr get fixed values and byte 2 is left as
                // it was; this row has 0x01 at byte 3, where the reptile model writes 0x09.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;

                // The speed goes out low byte first: 300 (0x012C) puts 0x2C in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // The index moves only after the row is filled and wraps over 512 rows, so 511
                // becomes 512 and then 0. With conn_index at -1, neither the row nor writeAddr is
                // touched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
