/*
 * Keeps the breathing lighting settings (speed, color and custom-RGB flag) in the shared
 * NavigationViewModel.Instance.mixButtom.breath record instead of in fields of its own, so every
 * reader of that record sees the same values. The speed and color setters increment newTaskID only
 * when a value changes. The OPEN page command creates the page thread once with
 * PageThreadInit(30), sets mre and selects the BREATH mix mode, and CLOSE resets mre.
 * PageThread_Proc packs the current settings into the active connection's send-buffer row at
 * writeAddr, then advances writeAddr around 512 rows.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// The stored field is UInt16, so the cast truncates out-of-range ints: 70000 is stored as
        /// 4464. Bytes 3 and 4 of each queued row carry this value.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter builds a new brush from the stored r, g and b bytes on every read. The setter
        /// compares channel bytes, not brush references, so a fresh brush of the same color leaves
        /// newTaskID alone. While IsEnabled is false, the assignment is ignored.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b)); }
            set
            {
                if (IsEnabled == true)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the speed and color setters, this one increments newTaskID even when the value is
        /// unchanged.
        /// </summary>
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Created on the first read of Instance. The public setter replaces it, and later reads
        /// return the assigned object.
        /// </summary>
        static MB_BreathViewModel _Instance;
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_BreathViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Runs the OPEN steps through PageCmd by passing the enum name as the string "OPEN",
        /// because PageCmd_Execute parses its parameter by name.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(""+MB_BreathPageCmd.OPEN);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_BreathPageCmd member, matched
            // case-insensitively, so "open" works. A null or unknown name makes Enum.Parse throw
            // before any case runs.
            MB_BreathPageCmd BreathPageCmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (String)parameter, true);
            switch (BreathPageCmd)
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        // tPage is null only until the first OPEN creates the thread, so later
                        // opens reuse it and only set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                       
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BreathPageCmd.CLOSE:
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
                // Bytes 0 to 2 of the row get fixed values for this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                // The speed is sent little-endian: 300 (0x012C) puts 0x2C in byte 3 and 0x01 in
                // byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each read of BreathColor builds a new brush, but only its channel bytes reach
                // bytes 8 to 10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;

                // Step to the next row and wrap: from 511 writeAddr becomes 512, and the modulo
                // brings it back to 0, so rows are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
