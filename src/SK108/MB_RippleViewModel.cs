/*
 * Exposes RippleSpeed, a 16-bit value kept in the shared NavigationViewModel.mixButtom.ripple
 * record, and writes it into the connected device's send ring. Setting the speed stores it and
 * bumps newTaskID. OPEN, also issued on page load, makes the RIPPLE value the current MB_Mode and
 * enables the page, while CLOSE resets mre and disables it. PageThread_Proc packs mixButtom.mode
 * and the speed into one row of a 512-row ring.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        #region property

        private static MB_RippleViewModel _Instance;

        /// <summary>
        /// Created on the first read. Assigning null makes the next read build a new instance.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get { if (_Instance == null)
                {
                    _Instance = new MB_RippleViewModel();
                }
                return MB_RippleViewModel._Instance; }
            set { MB_RippleViewModel._Instance = value; }
        }


        public int RippleSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.speed1; }
            set {
                // The comparison uses the int before the cast, so out-of-range input wraps: 70000
                // is stored as 4464 (70000 - 65536), and -1 as 65535. An equal value skips the
                // newTaskID bump, and no change notification is raised.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value;
                    newTaskID++;

                }
            }
        }

        #endregion

        #region command



        /// <summary>
        /// When the page loads, it is opened.
        /// </summary>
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
            // The parameter must be a string; matching ignores case, and an unknown name makes
            // Enum.Parse throw.
            MB_RipplePageCmd cmdEnum = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (String)parameter, true);
            switch (cmdEnum)
            {
                case MB_RipplePageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null, whereas the rest of
                        // this branch runs on every OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.RIPPLE;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_RipplePageCmd.CLOSE:
                    {
                        // CLOSE keeps MB_Mode, the stored speed and the ring as they are.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;


            }
        }

        public override void PageThread_Proc()
        {
            {
                // When conn_index is -1, no row is written. Otherwise it picks the fastConnList
                // entry to write to.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                    // Byte 2 comes from mixButtom.mode, not from the MB_Mode assigned on OPEN.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                    // The speed goes out little-endian in columns 3 and 4: 300 (0x012C) is written
                    // as 0x2C, then 0x01.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(RippleSpeed);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(RippleSpeed>>8);
                    // Wraps after row 511 back to row 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }    
        }
        #endregion


    }

}
