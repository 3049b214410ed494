/*
 * Backs the star lighting page. Its two speed-like values and its color live in
 * NavigationViewModel.Instance.mixButtom.star rather than in this class, and each accepted change
 * bumps newTaskID. OPEN through PageCmd calls PageThreadInit once, sets mre, selects the star mode
 * and unlocks color edits. CLOSE resets mre and locks color edits. PageThread_Proc packs speed1,
 * speed2 and the color into one row of the connected device's send ring, then advances the ring
 * index.
 */
#region Using directives

using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Win32;

using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.Keyboard.U98;


#endregion

namespace RenraDex.Keyboard.U98
{
    public class MB_StarViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_StarViewModel _instance = null;

        public static MB_StarViewModel Instance
        {
            get
            {
                // The instance is created on demand; assigning null through the setter makes the
                // next read create a new one.
                if (_instance == null)
                {
                    _instance = new MB_StarViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #endregion Singleton

        #region Properties

        #region UI_Speed_1

        /// <summary>
        /// Stored as UInt16, so the cast wraps values outside 0..65535 in an unchecked context:
        /// 65536 stores 0. The check compares the stored value with the raw int, so repeating 65536
        /// still bumps newTaskID each time.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion UI_Speed_1

        #region UI_Speed_2

        /// <summary>
        /// Backed by star.speed2, with the same UInt16 wraparound and change check as StarSpeed. It
        /// reaches the device as columns 6 and 7.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion UI_Speed_2

        #region UI_StarColor

        public SolidColorBrush StarColor
        {
            // Each read yields a new opaque brush made from the stored r, g and b.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b)); }
            set
            {
                // Color writes only take effect between OPEN, which sets IsEnabled true, and
                // CLOSE, which sets it false.
                if (IsEnabled == true)
                {
                    // If all three channels already match, the write is a no-op that leaves
                    // newTaskID alone. Otherwise all three channels are stored, and any alpha in
                    // the brush is dropped.
                    if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R || NavigationViewModel.Instance.mixButtom.star.g != value.Color.G || NavigationViewModel.Instance.mixButtom.star.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion UI_StarColor

        #endregion Properties

        #region ViewModelBase

        #region LoadedCmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page is routed through PageCmd with a string from StringDecryptor, so it
            // follows the same path as an explicit command.
            PageCmd.Execute(StringDecryptor.Instance.GetString(16800));
        }


        #endregion LoadedCmd

        #region PageCmd

        public override bool PageCmd_CanExecute(object parameter)
        {
            // No parameter is refused here; a bad one only fails inside PageCmd_Execute.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter throws InvalidCastException, and a
            // string naming no MB_StarPageCmd member makes Enum.Parse throw ArgumentException.
            MB_StarPageCmd cmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MB_StarPageCmd.OPEN:
                    if (this.tPage == null) // the task thread has not been initialized and started yet
                    {
                        // tPage is not cleared by CLOSE, so a second OPEN only sets mre and does
                        // not call PageThreadInit again.
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Switches the shared mode to star, then bumps newTaskID in the same way the
                    // setters do.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true; // the UI controls can be modified its value now
                    break;
                case MB_StarPageCmd.CLOSE:
                    // CLOSE leaves the thread, MB_Mode and the stored star settings in place.
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
                // Any other MB_StarPageCmd member does nothing.
                default:
                    break;
            }
        }
        #endregion PageCmd

        #region PageThread

        public override void PageThread_Proc()
        {
            // When conn_index is -1 the call returns without writing, and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes row writeAddr of the current connection's sendBuf.data. Columns 3 and 8
                // are not set on this page, so they keep whatever that row held from its last use.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // As on the rotation and wave pages, the mode byte is this page's constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
                // Both values go out low byte first: StarSpeed 513 (0x0201) gives 1 in column 4
                // and 2 in column 5, and StarCnt is split the same way into columns 6 and 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)this.StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
                // Columns 9 to 11 take red, green and blue from a fresh brush on each read, so
                // they reflect the stored settings at this moment.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
                // The row is finished before the index moves. The increment and modulo together
                // wrap writeAddr from 511 back to 0, keeping it within the 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion PageThread

        #endregion ViewModelBase
    }
}
