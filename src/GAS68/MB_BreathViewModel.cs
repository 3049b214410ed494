/*
 * Exposes the breath lighting settings held in NavigationViewModel.Instance.mixButtom.breath as
 * bindable properties. While the page is open, it packs them into the active connection's HID send
 * buffer. Setters write straight into that shared structure and increase newTaskID when a value
 * changes. PageThread_Proc reads the values back through the same properties each time it runs.
 * The OPEN command sets up the page thread, sets mre and switches MB_Mode to breath, while CLOSE
 * resets mre and clears IsEnabled, which also makes the colour setter ignore input.
 */
using RenraDex.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel instance = null;
        /// <summary>
        /// Lazily created on first read. The public setter can replace the instance, and setting it
        /// to null makes the next read build a fresh one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_BreathViewModel();
                
                return MB_BreathViewModel.instance;
            }
            set
            {
                MB_BreathViewModel.instance = value;
            }
        }
        //************************ Properities for bindding *************************
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                // The int is compared before the (ushort) cast, so out-of-range input such as
                // 70000 differs from any stored value and is stored as its low 16 bits, 4464.
                if ( NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            get
            {
                // Each read builds a new opaque brush from the stored r, g and b bytes. FromRgb
                // sets alpha to 255, so any alpha given to the setter is lost.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Writes are ignored while IsEnabled is false, so a colour set before OPEN or
                // after CLOSE is dropped. newTaskID increases only when at least one channel
                // differs.
                if (IsEnabled ==  true)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                // Stores the value and increases newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        //************************ OVERRIDE Functions from Base Class *************************
        public override void LoadedCmd_Execute(Object parameter)
        {
            base.PageCmd.Execute("OPEN");
        }

        //判断命令在当前情况下是否可执行( 这个函数可以少写，采用base的默认实现，在Cmd_Execute函数中进行操作限制)
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming an MB_BreathPageCmd member, matched without
            // regard to case. Any other name makes Enum.Parse throw ArgumentException.
            MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_BreathPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null, so later OPENs just set
                    // mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;

                // The 16-bit speed is stored low byte first: 300 (0x012C) gives 44 at index 3 and
                // 1 at index 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                
                // Advancing writeAddr after the row is filled turns the buffer into a ring of 512
                // rows: 511 becomes 512, and the modulo wraps it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
