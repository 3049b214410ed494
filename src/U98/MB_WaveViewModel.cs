/*
 * Backs the wave lighting page. Speed, color and the custom-RGB byte are stored in
 * NavigationViewModel.Instance.mixButtom.wave instead of in this class, and each effective change
 * bumps newTaskID. OPEN through PageCmd calls PageThreadInit once, sets mre, selects the wave mode
 * and unlocks color edits. CLOSE resets mre and locks color edits again. PageThread_Proc turns the
 * current wave settings into one row of the connected device's send ring and then advances the
 * ring's index.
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
    public class MB_WaveViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_WaveViewModel _instance = null;

        public static MB_WaveViewModel Instance
        {
            get
            {
                // Created lazily; assigning null through the setter causes the next read to create
                // a new instance.
                if (_instance == null)
                {
                    _instance = new MB_WaveViewModel();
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
        /// The UInt16 cast wraps in an unchecked context: 66000 stores 464. Since the stored value
        /// is compared with the raw int, setting 66000 again still bumps newTaskID.
        /// </summary>
        public int WaveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion UI_Speed_1

        #region UI_WaveColor

        public SolidColorBrush WaveColor
        {
            // Every read builds a fresh opaque brush from the stored r, g and b.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b)); }
            set
            {
                // Until OPEN sets IsEnabled true, and again after CLOSE sets it false, color
                // writes are ignored.
                if (IsEnabled == true)
                {
                    // If all channels match the stored ones, nothing is stored and newTaskID does
                    // not move. One differing channel is enough to store all three, and the alpha
                    // of the new brush is dropped.
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion UI_WaveColor

        #region UI_IsCustomRGB

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB; }
            // There is no equality check and no IsEnabled gate here, so every assignment bumps
            // newTaskID, even outside an open page.
            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion UI_IsCustomRGB

        #endregion Properties

        #region ViewModelBase

        #region LoadedCmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load calls PageCmd with a string from StringDecryptor, so it runs the same
            // switch as an explicit command.
            PageCmd.Execute(StringDecryptor.Instance.GetString(16800));
        }


        #endregion LoadedCmd

        #region PageCmd

        public override bool PageCmd_CanExecute(object parameter)
        {
            // Nothing is rejected here; an unparseable parameter fails later, in PageCmd_Execute.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when matching. A non-string parameter throws InvalidCastException,
            // and an unknown name makes Enum.Parse throw ArgumentException.
            MB_WavePageCmd cmd = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (String)parameter, true);
            switch (cmd)
            {
                case MB_WavePageCmd.OPEN:
                    if (this.tPage == null) // the task thread has not been initialized and started yet
                    {
                        // CLOSE never nulls tPage, so later OPENs only set mre and do not call
                        // PageThreadInit again.
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Switches the shared mode to wave, then bumps newTaskID as the setters do.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    newTaskID++;
                    IsEnabled = true; // the UI controls can be modified its value now
                    break;
                case MB_WavePageCmd.CLOSE:
                    // The thread, MB_Mode and the wave settings are left as they are; only mre and
                    // IsEnabled change.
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
            // With no connection (conn_index -1), nothing is written and writeAddr keeps its
            // value.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the current connection's sendBuf.data. Columns 3, 6 and 7
                // are not set on this page, so they keep what that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // Low byte first: a speed of 258 (0x0102) writes 2 to column 4 and 1 to column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // Each WaveColor read builds a new brush from the stored bytes, so these three
                // columns reflect the settings at the moment of the call.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // The index moves only once the row is complete. The modulo then wraps 512 back to
                // 0, so the ring stays within rows 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion PageThread

        #endregion ViewModelBase
    }
}
