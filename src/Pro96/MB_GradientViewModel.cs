/*
 * Exposes the gradient lighting speed held in the shared mixButtom state to a view, and queues it
 * for the connected device. GradientSpeed reads and writes
 * NavigationViewModel.Instance.mixButtom.gradient directly and increments newTaskID when the value
 * changes. OPEN creates the page thread if there is none yet, sets mre, selects the gradient mode
 * and enables the page; CLOSE resets mre and disables it. PageThread_Proc writes one row per call
 * into the active connection's send buffer, and the row index wraps at 512.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro96
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read or an explicit
        /// assignment.
        /// </summary>
        static MB_GradientViewModel MB_Gradient_0;
        /// <summary>
        /// Lazily created singleton. The getter builds an instance when none exists, and the setter
        /// can replace it.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (MB_Gradient_0 == null)
                {
                    MB_Gradient_0 = new MB_GradientViewModel();
                }
                return MB_Gradient_0;
            }
            set
            {
                MB_Gradient_0 = value;
            }
        }

        #region View Data

        /// <summary>
        /// The speed is stored as a ushort but exposed as an int. The setter compares before
        /// casting, so 70000 is stored as its low 16 bits, 4464, and an unchanged value leaves
        /// newTaskID alone.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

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
            // The parameter must be a string naming an MB_GradientPageCmd member, matched without
            // case; Enum.Parse throws for any other text.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd),(string)parameter,true))
            {
                case MB_GradientPageCmd.OPEN:
                    // The page thread is set up only while tPage is null, so later OPEN commands
                    // reuse it; mre is set on every OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Does nothing unless a connection is selected. It writes only bytes 0-4 of row writeAddr:
        /// the MASTER_PROC header, MASTER_CMD.MB, the current mixButtom.mode, then the speed.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 300 (0x012C) gives byte 3 = 0x2C (44) and byte 4 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);

                // Moves to the next row and wraps at 512, so a writeAddr of 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
