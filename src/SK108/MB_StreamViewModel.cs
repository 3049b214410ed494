/*
 * Exposes StreamSpeed, a 16-bit value in the shared NavigationViewModel.mixButtom.stream record,
 * and writes it into the connected device's send ring. The setter stores the value and bumps
 * newTaskID when it changes. OPEN, also issued on page load, makes the STREAM value the current
 * MB_Mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc packs
 * mixButtom.mode and the speed into one row of a 512-row ring.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        #region property

        private static MB_StreamViewModel _Instance;

        /// <summary>
        /// Built on the first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get { if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return MB_StreamViewModel._Instance; }
            set { MB_StreamViewModel._Instance = value; }
        }

        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set {
                // The int is compared before the cast, so -1 is stored as 65535 and 65537 as 1.
                // Assigning the current value skips the newTaskID bump, and no notification is
                // raised.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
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
            // any other enum value is ignored.
            MB_StreamPageCmd cmdEnum = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (String)parameter, true);
            switch (cmdEnum)
            {
                case MB_StreamPageCmd.OPEN:
                    {
                        // PageThreadInit(30) is called only while tPage is null, whereas mre.Set()
                        // and the mode switch follow on every OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.STREAM;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_StreamPageCmd.CLOSE:
                    {
                        // The stored speed, MB_Mode and ring are left as they are after CLOSE.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;


            }
        }

        public override void PageThread_Proc()
        {
            {
                // When conn_index is -1, no row is written. Otherwise it selects which
                // fastConnList entry's ring is filled.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                    // Byte 2 reads mixButtom.mode, not the MB_Mode assigned on OPEN.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                    // Written little-endian across columns 3 and 4: 513 (0x0201) is written as
                    // 0x01, then 0x02.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(StreamSpeed);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(StreamSpeed>>8);
                    // The increment and modulo make row 511 wrap to row 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }    
        }
        #endregion


    }

}
