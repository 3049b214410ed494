/*
 * Binds one speed value to the shared NavigationViewModel.Instance.mixButtom.stream record and
 * queues it for the chosen device connection. Instance creates a single object when it is first
 * read. OPEN builds the page thread once, sets mre, sets MB_Mode to STREAM and enables the page;
 * CLOSE resets mre and disables it. PageThread_Proc writes the mode byte and the two speed bytes
 * into the sendBuf row at writeAddr, then moves writeAddr around a 512-row ring.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro21
{
    public class MB_StreamViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field for Instance; Instance fills it on the first read.
        /// </summary>
        private static MB_StreamViewModel instance;

        public static MB_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StreamViewModel();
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
        public int StreamSpeed
        {
            get
            {
                // The ushort speed1 is widened on read, giving 0 to 65535.
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                // Equal values do nothing. Others are stored through a cast that keeps the low 16
                // bits, so 70000 becomes 4464.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    // Only newTaskID is bumped; StreamSpeed raises no change notice.
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Ctors

        public MB_StreamViewModel()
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
            // The parse ignores case. Names outside MB_StreamPageCmd throw ArgumentException, and
            // a null parameter throws ArgumentNullException.
            MB_StreamPageCmd pageCmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_StreamPageCmd.OPEN:
                    {
                        // PageThreadInit runs only on the first OPEN, while tPage is null.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // PageThread_Proc sends mixButtom.mode as byte 2 rather than this MB_Mode
                        // value.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_StreamPageCmd.CLOSE:
                    {
                        // CLOSE resets mre and clears IsEnabled but keeps the thread object for
                        // the next OPEN.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is chosen, so the pass writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes out low byte first: 256 gives 0 in byte 3 and 1 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4] = (byte)(StreamSpeed >> 8);
                
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps writeAddr in 0..511; after row 511, writing resumes at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
