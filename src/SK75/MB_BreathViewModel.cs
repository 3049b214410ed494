/*
 * Binds the view to the breath settings in NavigationViewModel.Instance.mixButtom.breath and,
 * while the page is open, writes them into the active connection's 512-row send ring. The speed,
 * color and custom-RGB properties read and write those shared fields directly, and each change
 * bumps newTaskID. OPEN creates the page thread once, sets mre and selects MB_MODE_CMD.BREATH.
 * CLOSE resets mre and clears IsEnabled, after which color edits are ignored. PageThread_Proc
 * reads the same properties back when it builds each row.
 */
using RenraDex.Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace RenraDex.Keyboard.SK75
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel _Instance;
        /// <summary>
        /// Built on first read. The setter may replace it, and a null assignment makes the next
        /// read build a new instance.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BreathViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The cast to ushort keeps the low 16 bits, so 65536 is stored as 0. An assignment equal
        /// to the stored value leaves newTaskID alone.
        /// </summary>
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
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read makes a new brush with full alpha from the shared r, g and b bytes.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                          NavigationViewModel.Instance.mixButtom.breath.r,
                          NavigationViewModel.Instance.mixButtom.breath.g,
                          NavigationViewModel.Instance.mixButtom.breath.b)
                          );
            }
            set
            {
                // Edits made while IsEnabled is false, as after CLOSE, are discarded. Only R, G
                // and B are compared and stored.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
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
        /// Page load reuses the PageCmd path, so it parses and switches like any other command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StrConvertEnum.MB_BREATH_OPEN);      
        }
        /// <summary>
        /// Stored without an equality check and without testing IsEnabled, so every assignment
        /// bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Always true, so the commands are never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A parameter that is not a string, or names no
            // MB_BreathPageCmd member, throws.
            MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_BreathPageCmd.OPEN:
                    // A second OPEN finds tPage set and reuses the thread. mre is set here and
                    // reset in CLOSE.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    // Set after the mode and newTaskID, which opens BreathColor to edits.
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection, and then no row is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row holds bytes 0 to 2 fixed, then the speed in 4 and 5 with the low byte
                // first, the flag in 8 and R, G, B in 9 to 11. Bytes 3, 6 and 7 are not written
                // here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // A speed of 1000 gives byte 4 = 232 and byte 5 = 3, since 1000 = 3 * 256 + 232.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // The write index advances only after the row is complete and wraps at 512, so
                // after row 511 comes row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
