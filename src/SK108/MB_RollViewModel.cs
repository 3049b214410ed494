/*
 * Exposes RollSpeed, a 16-bit value held in the shared NavigationViewModel.mixButtom.roll record,
 * and writes it into the connected device's send ring. The speed setter stores the value and bumps
 * newTaskID. OPEN, which page load also issues, makes the ROLL value the current MB_Mode and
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
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        #region property

        private static MB_RollViewModel _Instance;

        /// <summary>
        /// Lazily created on the first read. Assigning null causes a new instance on the next read.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get { if (_Instance == null)
                {
                    _Instance = new MB_RollViewModel();
                }
                return MB_RollViewModel._Instance; }
            set { MB_RollViewModel._Instance = value; }
        }


        public int RollSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set {
                // The int is compared before the cast to UInt16, so values outside 0 to 65535
                // wrap; 65536 is stored as 0. Assigning the stored value changes nothing, and no
                // notification is raised.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (UInt16)value;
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
            // Matching is case-insensitive; a null or unknown string makes Enum.Parse throw, and
            // other enum values do nothing.
            MB_RollPageCmd cmdEnum = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (String)parameter, true);
            switch (cmdEnum)
            {
                case MB_RollPageCmd.OPEN:
                    {
                        // PageThreadInit(30) is called only while tPage is null. The mre.Set(),
                        // mode switch and newTaskID bump run on every OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.ROLL;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_RollPageCmd.CLOSE:
                    {
                        // The stored speed, MB_Mode and ring stay as they are after CLOSE.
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
                    // The low byte goes in column 3 and the high byte in column 4: 1000 (0x03E8)
                    // becomes 0xE8, then 0x03.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(RollSpeed);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(RollSpeed>>8);
                    // Row 511 is followed by row 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }    
        }
        #endregion


    }

}
