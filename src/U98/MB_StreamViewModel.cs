/*
 * Backs the stream lighting page. Speed, direction, the custom-RGB byte and the color are all read
 * from and written to NavigationViewModel.Instance.mixButtom.stream, and each setter that takes
 * effect bumps newTaskID. OPEN through PageCmd calls PageThreadInit once, sets mre, selects the
 * stream mode and allows color edits. CLOSE resets mre and blocks color edits. PageThread_Proc
 * writes these settings into one row of the connected device's send ring and then moves the ring's
 * write index on by one.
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
    public class MB_StreamViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_StreamViewModel _instance = null;

        public static MB_StreamViewModel Instance
        {
            get
            {
                // Built on first read; if null is assigned through the setter, the next read
                // builds a replacement.
                if (_instance == null)
                {
                    _instance = new MB_StreamViewModel();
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
        /// speed1 is a UInt16, so in an unchecked context the cast wraps: 65537 stores 1 and -2
        /// stores 65534. Because the stored value is compared with the raw int, repeating an
        /// out-of-range value keeps bumping newTaskID.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion UI_Speed_1

        #region UI_Mode

        /// <summary>
        /// Reads and writes stream.dir, the stream effect's own direction.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.dir; }
            // Neither compared nor gated by IsEnabled, so every assignment, even of the current
            // value, bumps newTaskID. Its value goes to column 3.
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID++;
            }
        }

        #endregion UI_Mode

        #region UI_IsCustomRGB

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB; }
            // Like Dir, this setter stores and bumps newTaskID on every assignment, whether or not
            // the page is open.
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion UI_IsCustomRGB

        #region UI_StreamColor

        public SolidColorBrush StreamColor
        {
            // Returns a new opaque brush on each read, made from the stored r, g and b.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b)); }
            set
            {
                // Color changes are dropped unless the page is open: OPEN sets IsEnabled true and
                // CLOSE sets it false.
                if (IsEnabled == true)
                {
                    // A write that matches all three stored channels changes nothing. Any
                    // differing channel causes all three to be stored, and the alpha of the
                    // incoming brush is discarded.
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion UI_StreamColor

        #endregion Properties

        #region ViewModelBase

        #region LoadedCmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading is forwarded to PageCmd with a string from StringDecryptor, so page load
            // shares the command path.
            PageCmd.Execute(StringDecryptor.Instance.GetString(16800));
        }


        #endregion LoadedCmd

        #region PageCmd

        public override bool PageCmd_CanExecute(object parameter)
        {
            // All parameters pass this check; a bad one only fails inside PageCmd_Execute.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive. A non-string parameter throws InvalidCastException,
            // and a string naming no MB_StreamPageCmd member makes Enum.Parse throw
            // ArgumentException.
            MB_StreamPageCmd cmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MB_StreamPageCmd.OPEN:
                    if (this.tPage == null) // the task thread has not been initialized and started yet
                    {
                        // CLOSE does not reset tPage, so reopening only sets mre and does not call
                        // PageThreadInit again.
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Switches the shared mode to stream, then bumps newTaskID as the setters do.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true; // the UI controls can be modified its value now
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // Only mre and IsEnabled change; the thread, MB_Mode and the stream settings
                    // are kept.
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
                // Other MB_StreamPageCmd members are ignored.
                default:
                    break;
            }
        }
        #endregion PageCmd

        #region PageThread

        public override void PageThread_Proc()
        {
            // When conn_index is -1 nothing is written, and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Builds row writeAddr of the current connection's sendBuf.data. Columns 6 and 7
                // are not written on this page, so they keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // The mode byte is this page's constant, not the shared mode field.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
                // The columns are filled out of numeric order. That is harmless, because writeAddr
                // does not change until every column of the row is set.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = this.Dir;
                // Speed is split low byte first: 1000 (0x03E8) puts 232 in column 4 and 3 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advancing only after the row is complete, then taking the modulo, keeps
                // writeAddr in 0..511; row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion PageThread

        #endregion ViewModelBase
    }
}
