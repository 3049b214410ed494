/*
 * Backs the rotation lighting page. Its properties keep no fields of their own: they read and
 * write NavigationViewModel.Instance.mixButtom.rotation directly, and each accepted change bumps
 * newTaskID. OPEN through PageCmd calls PageThreadInit the first time, sets mre, switches MB_Mode
 * to rotation and unlocks color edits. CLOSE resets mre and locks them again. PageThread_Proc
 * copies the current settings into one row of the connected device's send ring and then advances
 * the ring's write index.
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
    public class MB_RotationViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_RotationViewModel _instance = null;

        public static MB_RotationViewModel Instance
        {
            get
            {
                // The instance is built lazily here; if null is later assigned through the setter,
                // the next read builds a fresh one.
                if (_instance == null)
                {
                    _instance = new MB_RotationViewModel();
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
        /// The stored value is UInt16, so in an unchecked context the cast wraps: setting 70000
        /// stores 4464, and setting -1 stores 65535. The check compares the stored value with the
        /// raw int, so setting 70000 again still counts as a change and bumps newTaskID again.
        /// </summary>
        public int RotationSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion UI_Speed_1

        #region UI_RotationColor

        public SolidColorBrush RotationColor
        {
            // Builds a new opaque brush on every read from the stored r, g and b; any alpha in an
            // assigned brush is dropped.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b)); }
            set
            {
                // OPEN sets IsEnabled true and CLOSE sets it false, so a color write arriving
                // before the page opens or after it closes is silently ignored.
                if (IsEnabled == true)
                {
                    // If all three channels already match, nothing changes, not even newTaskID; if
                    // any one channel differs, all three are stored.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion UI_RotationColor

        #region UI_IsCustomRGB

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB; }
            // Unlike the speed and color setters, this one neither compares nor checks IsEnabled,
            // so every assignment bumps newTaskID, even one that repeats the stored byte.
            set
            {
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion UI_IsCustomRGB

        #endregion Properties

        #region ViewModelBase

        #region LoadedCmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page loading goes through PageCmd with a string from StringDecryptor, so loading
            // takes the same path as an explicit page command.
            PageCmd.Execute(StringDecryptor.Instance.GetString(16800));
        }


        #endregion LoadedCmd

        #region PageCmd

        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every parameter is accepted here; a bad one only fails later, inside
            // PageCmd_Execute.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names match case-insensitively. A non-string parameter throws InvalidCastException,
            // and a string naming no member of MB_RotationPageCmd makes Enum.Parse throw
            // ArgumentException.
            MB_RotationPageCmd cmd = (MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MB_RotationPageCmd.OPEN:
                    if (this.tPage == null) // the task thread has not been initialized and started yet
                    {
                        // CLOSE never clears tPage, so reopening the page skips this call and only
                        // sets mre again.
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    // Bumped after the mode switch, in the same way the property setters bump it.
                    newTaskID++;
                    IsEnabled = true; // the UI controls can be modified its value now
                    break;
                case MB_RotationPageCmd.CLOSE:
                    // Only mre and IsEnabled change; the page thread, MB_Mode and the stored
                    // settings stay as they are.
                    this.mre.Reset();  
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion PageCmd

        #region PageThread

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written, and writeAddr stays where it was.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the connected device's sendBuf.data. Columns 3, 6 and 7
                // are not written here, so they keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // Speed is written low byte first: 300 (0x012C) puts 44 in column 4 and 1 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);
                // The properties are read at this moment, so a UI change reaches the next row
                // written. Each RotationColor read builds a new brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // The index moves only after the whole row is filled. Together with the modulo,
                // this keeps writeAddr in 0..511, so after row 511 the next write goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion PageThread

        #endregion ViewModelBase
    }
}
