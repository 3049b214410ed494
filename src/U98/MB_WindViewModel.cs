/*
 * Backs the wind lighting page. Speed, direction and color live in
 * NavigationViewModel.Instance.mixButtom.wind, and each change that is accepted bumps newTaskID.
 * OPEN through PageCmd calls PageThreadInit once, sets mre, selects the wind mode and lets color
 * edits through. CLOSE resets mre and blocks color edits. PageThread_Proc copies direction, speed
 * and color into one row of the connected device's send ring and then advances the ring's write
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
    public class MB_WindViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_WindViewModel _instance = null;

        public static MB_WindViewModel Instance
        {
            get
            {
                // The instance is made on first read; after null is assigned through the setter,
                // the next read makes another.
                if (_instance == null)
                {
                    _instance = new MB_WindViewModel();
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
        /// Stored as UInt16, so values outside 0..65535 wrap in an unchecked context: -256 stores
        /// 65280. Because the comparison is against the raw int, such a value bumps newTaskID every
        /// time it is set.
        /// </summary>
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion UI_Speed_1

        #region UI_Mode

        /// <summary>
        /// Reads and writes wind.dir, the wind effect's own direction.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.dir; }
            // Stores and bumps newTaskID on every assignment, without a change check or an
            // IsEnabled gate. It is sent in column 3.
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }

        #endregion UI_Mode

        #region UI_WindColor

        public SolidColorBrush WindColor
        {
            // A new opaque brush is built from the stored r, g and b on each read.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b)); }
            set
            {
                // Color writes count only while the page is open: OPEN sets IsEnabled true and
                // CLOSE sets it false.
                if (IsEnabled == true)
                {
                    // If nothing differs from the stored channels, nothing is stored and newTaskID
                    // is unchanged. Otherwise all three channels are written, and the incoming
                    // alpha is dropped.
                    if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion UI_WindColor

        #endregion Properties

        #region ViewModelBase

        #region LoadedCmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load is sent through PageCmd with a string from StringDecryptor, so it follows
            // the same path as an explicit command.
            PageCmd.Execute(StringDecryptor.Instance.GetString(16800));
        }


        #endregion LoadedCmd

        #region PageCmd

        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every parameter passes this check; a bad one surfaces in PageCmd_Execute.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A non-string parameter throws InvalidCastException, and
            // a name that is not an MB_WindPageCmd member makes Enum.Parse throw
            // ArgumentException.
            MB_WindPageCmd cmd = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MB_WindPageCmd.OPEN:
                    if (this.tPage == null) // the task thread has not been initialized and started yet
                    {
                        // tPage survives CLOSE, so reopening only sets mre and does not call
                        // PageThreadInit again.
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Switches the shared mode to wind, then bumps newTaskID as the setters do.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true; // the UI controls can be modified its value now
                    break;
                case MB_WindPageCmd.CLOSE:
                    // Only mre and IsEnabled change on CLOSE; the thread, MB_Mode and the wind
                    // settings remain.
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
                // Other MB_WindPageCmd members have no effect.
                default:
                    break;
            }
        }
        #endregion PageCmd

        #region PageThread

        public override void PageThread_Proc()
        {
            // Without a connection (conn_index -1), the call writes nothing and leaves writeAddr
            // alone.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the current connection's sendBuf.data. Columns 6, 7 and 8
                // are not written for wind, so they keep that row's earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // The mode byte is this page's constant, not the shared mode field.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = this.Dir;
                // Speed is split low byte first: 4660 (0x1234) gives 52 (0x34) in column 4 and 18
                // (0x12) in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
                // Each WindColor read builds a new brush from the stored bytes, so these columns
                // reflect the settings at the time of the call.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
                // The row is finished before the index moves; the increment and modulo keep
                // writeAddr in 0..511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion PageThread

        #endregion ViewModelBase
    }
}
