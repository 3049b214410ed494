/*
 * Binds two values, a speed and a count, to speed1 and speed2 of the shared
 * NavigationViewModel.Instance.mixButtom.star record, and sends both to the chosen device
 * connection. Instance builds one object on its first read. OPEN starts the page thread on first
 * use, sets mre, sets MB_Mode to STAR and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc fills bytes 0 to 6 of the current sendBuf row and advances writeAddr within 512
 * rows.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro21
{
    public class MB_StarViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field for Instance; it is null until Instance is first read.
        /// </summary>
        private static MB_StarViewModel instance;

        public static MB_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StarViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #endregion
        
        #region Properties

        public int StarSpeed
        {
            get
            {
                // Returns speed1 widened from ushort, so the value is 0 to 65535.
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                // The comparison uses the int before the cast. The cast keeps the low 16 bits, so
                // -1 is stored as 65535.
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// StarCnt is held in speed2 of the star record, not in a field of its own.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                // An unchanged value is ignored. Other values are cut to 16 bits just as
                // StarSpeed's are, and newTaskID is bumped with no change notice.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #endregion

        #region Ctors

        public MB_StarViewModel()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the page command with OPEN.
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
            // The command name is parsed ignoring case. A name outside MB_StarPageCmd throws
            // ArgumentException.
            MB_StarPageCmd pageCmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // The thread is created on the first OPEN only; later OPENs reuse it and
                        // set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // The report's byte 2 is read from mixButtom.mode, not from this MB_Mode
                        // value.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_StarPageCmd.CLOSE:
                    {
                        // CLOSE resets mre and disables the page but keeps tPage, so the next OPEN
                        // does not call PageThreadInit.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed fills bytes 3 and 4, low byte first: 600 gives 88 then 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4] = (byte)(StarSpeed >> 8);
                // The count fills bytes 5 and 6 in the same order: 20 gives 20 then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,6] = (byte)(StarCnt >> 8);
                
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps writeAddr into 0..511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
