/*
 * Presents the cross settings held in NavigationViewModel.Instance.mixButtom.cross to the view
 * and, while the page is open, writes them into the active connection's 512-row send ring. Every
 * setter goes straight to the shared fields and bumps newTaskID when it stores something. OPEN
 * creates the page thread once, sets mre and sets MB_Mode to 0x0e. CLOSE resets mre and clears
 * IsEnabled, which stops color edits. PageThread_Proc reads the properties back to build each row.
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
    public class MB_CrossViewModel : ViewModelBase
    {
        private static MB_CrossViewModel _Instance;
        /// <summary>
        /// Made on first read. Assigning the setter replaces it, and assigning null leads to a new
        /// one on the next read.
        /// </summary>
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_CrossViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Values outside 0 to 65535 are cut to 16 bits by the ushort cast, so 65537 is stored as
        /// 1. An equal value leaves newTaskID unchanged.
        /// </summary>
        public int CrossSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every read gives a new brush with full alpha, built from the shared r, g and b bytes.
        /// </summary>
        public SolidColorBrush CrossColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                          NavigationViewModel.Instance.mixButtom.cross.r,
                          NavigationViewModel.Instance.mixButtom.cross.g,
                          NavigationViewModel.Instance.mixButtom.cross.b)
                          );
            }
            set
            {
                // Edits while IsEnabled is false, as after CLOSE, are dropped. Only the three
                // color channels are compared and kept.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Goes through PageCmd, so page load is parsed and dispatched like a command from the
        /// view.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StrConvertEnum.MB_CROSS_OPEN); 
        }
        /// <summary>
        /// This setter stores and bumps newTaskID on every assignment, with no equality or
        /// IsEnabled test.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Always true, so the commands stay enabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive. A non-string parameter, or a name not in MB_CrossPageCmd, throws.
            MB_CrossPageCmd cmd = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_CrossPageCmd.OPEN:
                    // Later OPENs find tPage set and skip creation. The mre.Set here is paired
                    // with the mre.Reset in CLOSE.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // 0x0e is the same value PageThread_Proc writes into byte 2 of each row.
                    NavigationViewModel.Instance.MB_Mode = 0x0e;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_CrossPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // conn_index -1 means no connection, so nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are fixed, the speed goes in 4 and 5 with the low byte first, the
                // flag in 8 and R, G, B in 9 to 11. Bytes 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0e;
                // A speed of 256 gives byte 4 = 0 and byte 5 = 1. A speed of 255 gives 255 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // The row is complete before writeAddr advances, and the index wraps at 512, so
                // 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
