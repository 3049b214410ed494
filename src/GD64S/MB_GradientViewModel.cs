/*
 * Keeps the gradient lighting speed in the shared NavigationViewModel.Instance.mixButtom.gradient
 * record and increments newTaskID when it changes. The OPEN page command creates the page thread
 * once with PageThreadInit(30), sets mre and selects the GRADIENT mix mode, and CLOSE resets mre.
 * PageThread_Proc queues the speed into the active connection's send-buffer row at writeAddr, then
 * advances writeAddr around 512 rows.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// The stored field is UInt16, so the cast truncates out-of-range ints: 70000 is stored as
        /// 4464. Only a changed value increments newTaskID.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Created on the first read of Instance. The public setter replaces it, and later reads
        /// return the assigned object.
        /// </summary>
        static MB_GradientViewModel _Instance;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_GradientViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Runs the OPEN steps by passing the enum name "OPEN" as the string PageCmd_Execute
        /// parses.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(""+MB_GradientPageCmd.OPEN);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is matched case-insensitively against MB_GradientPageCmd names. A null
            // or unknown string makes Enum.Parse throw.
            MB_GradientPageCmd GradientPageCmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (String)parameter, true);
            switch (GradientPageCmd)
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN. Later opens reuse it
                        // and set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_GradientPageCmd.CLOSE:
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
            // With conn_index at -1 there is no fastConnList entry to index, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes the current shared mixButtom.mode. The speed follows little-endian:
                // 500 (0x01F4) puts 0xF4 in byte 3 and 0x01 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(GradientSpeed>>8);

                // Step to the next row and wrap: from 511 writeAddr becomes 512, and the modulo
                // returns it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
