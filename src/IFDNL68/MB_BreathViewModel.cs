/*
 * Keeps the breath lighting settings in the shared NavigationViewModel.Instance.mixButtom.breath
 * record and packs them into one output report each time PageThread_Proc runs. The properties read
 * and write that record directly and have no fields of their own. Each effective change increments
 * the inherited newTaskID counter. OPEN starts the page thread once, sets mre, selects the breath
 * mode on NavigationViewModel and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc writes the speed, the custom-RGB flag and the colour into the next slot of the
 * connected device's send ring.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RenraDex.Helpers;
using System.IO.MemoryMappedFiles;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel instance = null;
        /// <summary>
        /// Created on the first read and cached in the static field. The setter replaces the cached
        /// object, and a later read builds a new one only if null was stored.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_BreathViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464. newTaskID
                    // is bumped only when the stored value differs from the new one.
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            get
            {
                // Each read builds a new brush from the stored r, g and b bytes, so changing the
                // returned brush does not write back to the record.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // A colour is accepted only while IsEnabled is true, which is after OPEN and
                // before CLOSE; otherwise the assignment is dropped. Alpha is ignored, and only R,
                // G and B are compared and stored.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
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
                // Unlike the other setters, this one stores the value and bumps newTaskID even
                // when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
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
            // Enum.Parse ignores case, so "open" matches OPEN. A parameter that is not a string,
            // or a name that is not in MB_BreathPageCmd, throws.
            MB_BreathPageCmd par = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (par)
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        // The page thread is created on the first OPEN only; later OPENs reuse it
                        // and just set mre again.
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
            // When conn_index is -1 nothing is written, because every line below uses it as an
            // index into fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills one row of sendBuf.data, indexed as [slot, byte], at the slot
                // held in writeAddr. Bytes 0 and 1 are fixed header values and byte 2 is the
                // constant 3. Bytes 5 and 6 are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // The speed is written little-endian into bytes 3 and 4. For example, 1000 is
                // 0x03E8, so byte 3 gets 0xE8 and byte 4 gets 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(this.BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.B;
                // writeAddr advances only after the row is complete and wraps at 512, so the write
                // after slot 511 goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
