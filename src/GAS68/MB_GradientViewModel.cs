/*
 * Exposes the gradient lighting speed held in NavigationViewModel.Instance.mixButtom.gradient as a
 * bindable property and, while the page is open, packs it into the active connection's HID send
 * buffer. The setter increases newTaskID only on a real change. The OPEN command sets up the page
 * thread, sets mre and switches MB_Mode to gradient, while CLOSE resets mre and clears IsEnabled.
 */
using RenraDex.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_GradientViewModel : ViewModelBase
    {
        private static MB_GradientViewModel instance = null;
        /// <summary>
        /// Lazily created on first read. The public setter can replace the instance, and setting it
        /// to null makes the next read build a fresh one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_GradientViewModel();
                
                return MB_GradientViewModel.instance;
            }
            set
            {
                MB_GradientViewModel.instance = value;
            }
        }
        //************************ Properities for bindding *************************
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                // The int is compared before the (ushort) cast, so out-of-range input such as
                // 70000 differs from any stored value and is stored as its low 16 bits, 4464.
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

       
        //************************ OVERRIDE Functions from Base Class *************************
        public override void LoadedCmd_Execute(Object parameter)
        {
            // Loading the view goes through the same OPEN path as the command.
            base.PageCmd.Execute("OPEN");
        }

        //判断命令在当前情况下是否可执行( 这个函数可以少写，采用base的默认实现，在Cmd_Execute函数中进行操作限制)
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        
        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming an MB_GradientPageCmd member, matched without
            // regard to case. Any other name makes Enum.Parse throw ArgumentException.
            MB_GradientPageCmd cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_GradientPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null, so later OPENs just set
                    // mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Does nothing while conn_index is -1. Otherwise it fills the row of sendBuf.data at
            // writeAddr with one report.
            if (NavigationViewModel.Instance.conn_index != -1)//conn object is right.
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Index 2 carries the current mixButtom.mode rather than a fixed value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // The 16-bit speed is stored low byte first: 300 (0x012C) gives 44 at index 3 and
                // 1 at index 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                
                // Advancing writeAddr after the row is filled turns the buffer into a ring of 512
                // rows: 511 becomes 512, and the modulo wraps it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
