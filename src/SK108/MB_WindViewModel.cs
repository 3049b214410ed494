/*
 * Exposes WindSpeed, a 16-bit value kept in the shared NavigationViewModel.mixButtom.wind record,
 * and writes it into the connected device's send ring. The setter stores a changed value and bumps
 * newTaskID. OPEN, which page load also issues, makes the WIND value the current MB_Mode and
 * enables the page; CLOSE resets mre and disables it. PageThread_Proc packs mixButtom.mode and the
 * speed into one row of a 512-row ring at writeAddr.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        #region property

        private static MB_WindViewModel _Instance;

        /// <summary>
        /// Lazily created on the first read. Assigning null leads to a new instance on the next
        /// read.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get { if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return MB_WindViewModel._Instance; }
            set { MB_WindViewModel._Instance = value; }
        }


        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set {
                // The comparison uses the int before the cast to UInt16, so 70000 is stored as
                // 4464 and -1 as 65535. An equal value changes nothing, and no notification is
                // raised.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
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
            // The parameter must be a string; case is ignored, and null or an unknown name makes
            // Enum.Parse throw.
            MB_WindPageCmd cmdEnum = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (String)parameter, true);
            switch (cmdEnum)
            {
                case MB_WindPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null. The mode switch,
                        // newTaskID bump and enabling happen on every OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.WIND;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_WindPageCmd.CLOSE:
                    {
                        // CLOSE leaves MB_Mode, the stored speed and the ring as they are.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;


            }
        }

        public override void PageThread_Proc()
        {
            {
                // When conn_index is -1, no row is written. Otherwise it indexes the fastConnList
                // entry that owns the ring.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                    // Column 2 takes mixButtom.mode rather than the MB_Mode set on OPEN.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                    // Little-endian over columns 3 and 4: 300 (0x012C) is written as 0x2C, then
                    // 0x01.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(WindSpeed);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(WindSpeed>>8);
                    // After row 511 the index wraps back to 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }    
        }
        #endregion


    }

}
