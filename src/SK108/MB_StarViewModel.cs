/*
 * Exposes two 16-bit values, StarSpeed and StarCnt, kept as speed1 and speed2 of the shared
 * NavigationViewModel.mixButtom.star record, and writes them into the connected device's send
 * ring. Each setter stores its value and bumps newTaskID only when the value differs. OPEN, also
 * issued on page load, makes the STAR value the current MB_Mode and enables the page, while CLOSE
 * resets mre and disables it. PageThread_Proc packs mixButtom.mode and both values into one row of
 * a 512-row ring.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        #region property

        private static MB_StarViewModel _Instance;

        /// <summary>
        /// Created on the first read. Assigning null makes the next read build a fresh instance.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get { if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return MB_StarViewModel._Instance; }
            set { MB_StarViewModel._Instance = value; }
        }

        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set {
                // The int is compared before the cast to UInt16, so 70000 is stored as 4464 and -1
                // as 65535. An equal value does nothing, and no notification is raised.
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    newTaskID++;

                }
            }
        }



        /// <summary>
        /// Its backing field is star.speed2, not a separate count field, so StarCnt and StarSpeed
        /// are two halves of the same record.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set {
                // StarCnt follows the same rules as StarSpeed: compare, wrap through UInt16, and
                // bump newTaskID only on change.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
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
            // The parameter must be a string; matching ignores case, and null or an unknown name
            // makes Enum.Parse throw.
            MB_StarPageCmd cmdEnum = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (String)parameter, true);
            switch (cmdEnum)
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null, and the rest of the
                        // branch runs on every OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_StarPageCmd.CLOSE:
                    {
                        // CLOSE keeps MB_Mode, both stored values and the ring unchanged.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;


            }
        }

        public override void PageThread_Proc()
        {
            {
                // When conn_index is -1, no row is written; otherwise it picks the fastConnList
                // entry whose ring is filled.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                    // Column 2 takes mixButtom.mode, not the MB_Mode set on OPEN.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                    // Both values go out little-endian, StarSpeed in columns 3 and 4 and StarCnt
                    // in columns 5 and 6. For example, StarCnt 258 (0x0102) is written as 0x02,
                    // then 0x01.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(StarSpeed);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(StarSpeed>>8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(StarCnt);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (Byte)(StarCnt>>8);
                    
                    // Only one slot is used per call. After row 511 the index returns to 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }    
        }
        #endregion


    }

}
