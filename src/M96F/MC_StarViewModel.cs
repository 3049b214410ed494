/*
 * Binds the star effect's speed to the star entry of NavigationViewModel.Instance.mixCircle and
 * bumps newTaskID when it changes. Open runs PageThreadInit once, sets mre, makes STAR the shared
 * MC_Mode and enables the page. Close resets mre and disables the page. PageThread_Proc writes a
 * speed-only row into the selected connection's HID send buffer and advances its 512-row write
 * index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MC_StarViewModel : ViewModelBase
    {
        private static MC_StarViewModel _instance = null;
        /// <summary>
        /// Lazily built on the first read and reused until the setter replaces it.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StarViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// 速度 
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    // The unchecked cast keeps the low 16 bits, so 65536 is stored as 0. An
                    // unchanged value leaves newTaskID as it is.
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Only strings naming an MC_StarPageCmd member, in any letter case, get past this
            // parse.
            MC_StarPageCmd type = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_StarPageCmd.OPEN:
                    {
                        // PageThreadInit is skipped once tPage exists, including on reopening
                        // after Close.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();


                        // The other mode pages overwrite this shared value when they open.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_StarPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1, meaning no connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 match the other mode pages, and byte 3 is 6 for this mode. No
                // colour bytes are written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;

                // Little-endian speed: 1000 (0x03E8) gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // The index moves to the next row only after this one is filled, wrapping from 511
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
