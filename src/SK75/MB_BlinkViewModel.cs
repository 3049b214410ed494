/*
 * Exposes the blink settings stored in NavigationViewModel.Instance.mixButtom.blink to the view
 * and, while the page is open, packs them into rows of the active connection's 512-row send ring.
 * Every setter writes straight into the shared blink fields and bumps newTaskID, so this view
 * model keeps no copy of its own. OPEN creates the page thread once, sets mre and selects
 * MB_MODE_CMD.BLINK. CLOSE resets mre and clears IsEnabled, which also blocks color edits.
 * PageThread_Proc reads the properties back each time it fills a row.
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
    public class MB_BlinkViewModel : ViewModelBase
    {
        private static MB_BlinkViewModel _Instance;
        /// <summary>
        /// Created on first read. The setter can replace the instance, and setting it to null makes
        /// the next read build a fresh one.
        /// </summary>
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BlinkViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// speed1 is a ushort, so the cast keeps only the low 16 bits: 70000 is stored as 4464 and
        /// -1 as 65535. newTaskID moves only when the stored value differs from the new one.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the shared r, g and b bytes. Alpha is never
        /// stored.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                          NavigationViewModel.Instance.mixButtom.blink.r,
                          NavigationViewModel.Instance.mixButtom.blink.g,
                          NavigationViewModel.Instance.mixButtom.blink.b)
                          );
            }
            set
            {
                // Edits made while IsEnabled is false, as after CLOSE, are dropped. Only R, G and
                // B are compared, so a change of alpha alone does nothing.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the open constant through PageCmd, so loading the page takes the same
        /// parse-and-switch path as a command from the view.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StrConvertEnum.MB_BLINK_OPEN);
        }
        /// <summary>
        /// Unlike speed and color, this setter has no equality check and no IsEnabled test. Every
        /// assignment bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Copied unchanged into byte 3 of each row. Like IsCustomRGB, every assignment bumps
        /// newTaskID.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Always true, so OPEN and CLOSE are never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_BlinkPageCmd member, with any case.
            // Other input throws from the cast or from Enum.Parse.
            MB_BlinkPageCmd cmd = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_BlinkPageCmd.OPEN:
                    // The thread is made only while tPage is null, so reopening reuses it. This
                    // mre.Set is paired with the mre.Reset in CLOSE.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
                    newTaskID++;
                    // IsEnabled is set last, and from then on BlinkColor accepts edits.
                    IsEnabled = true;
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 there is no connection, and no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 to 2 are fixed, 3 is Dir, 4 and 5 hold the speed with the
                // low byte first, 8 is the custom-RGB flag, and 9 to 11 are R, G and B. Bytes 6
                // and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // A speed of 300 gives byte 4 = 44 and byte 5 = 1, since 300 = 1 * 256 + 44.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BlinkColor is read three times, each time building a new brush from the same
                // shared bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // writeAddr moves only after the whole row is filled, and it wraps at 512, so 511
                // is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
