/*
 * Keeps the speed of the APM_GRADIENT lighting mode in the shared
 * NavigationViewModel.Instance.mixCircle state. While its page is open, it packs that speed into
 * rows of the active HID connection's send ring. OPEN starts the page thread once, sets mre,
 * switches the shared MC_Mode to APM_GRADIENT and enables the page; CLOSE resets mre and disables
 * it. PageThread_Proc reads StreamSpeed on every run, so a change made through the property lands
 * in the next row written. The static Instance lets views and other view models reach the same
 * object.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using RenraDex.Helpers;
using System.Windows.Input;
using System.IO.Ports;
using System.Windows;

using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {


        private static MC_ApmGradientViewModel instance;
        /// <summary>
        /// Created on the first get; the setter can replace it, and later gets return the
        /// replacement.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get { if (instance == null) instance = new MC_ApmGradientViewModel(); return instance; }
            set { instance = value; }
        }

        public int StreamSpeed
        {
            get
            {


                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                // An equal value leaves the stored speed and newTaskID untouched.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {



                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464.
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
            // Parsing ignores case, so "open" and "OPEN" both match. A name outside the enum
            // throws ArgumentException, and a non-string parameter fails the cast.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // tPage stays set after the first OPEN, so reopening the page reuses that
                    // thread instead of starting another.
                    if (tPage == null)
                    {
                        PageThreadInit(30);

                    }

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
                // Each run fills the row at writeAddr: fixed bytes 0 and 1, byte 3 = 1 for this
                // mode, and the speed little-endian in bytes 4 and 5. A speed of 300 writes 44,
                // then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);


                // The index moves only after the row is complete, and the modulo wraps slot 511
                // back to 0, so the ring has 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }



    }

}
