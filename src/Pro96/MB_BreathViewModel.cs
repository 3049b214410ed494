/*
 * Exposes the breath lighting settings held in the shared mixButtom state to a view, and queues
 * them for the connected device. The properties read and write
 * NavigationViewModel.Instance.mixButtom.breath directly, so this view model keeps no copy of its
 * own, and a setter that stores a changed value increments newTaskID. OPEN creates the page thread
 * if there is none yet, sets mre, switches MB_Mode to breath and enables the page; CLOSE resets
 * mre and disables it. PageThread_Proc packs the speed, the custom-RGB flag and the color into the
 * next row of the active connection's send buffer.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro96
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read or an explicit
        /// assignment.
        /// </summary>
        static MB_BreathViewModel MB_Breath_0;
        /// <summary>
        /// Lazily created singleton. The getter builds an instance when none exists, and the setter
        /// can replace it; after null is assigned, the next read builds a fresh one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (MB_Breath_0 == null)
                {
                    MB_Breath_0 = new MB_BreathViewModel();
                }
                return MB_Breath_0;
            }
            set
            {
                MB_Breath_0 = value;
            }
        }

        #region View Data

        /// <summary>
        /// The speed is stored as a ushort but exposed as an int. The setter compares before
        /// casting, so 70000 is stored as its low 16 bits, 4464. Writing an unchanged value leaves
        /// newTaskID alone.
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
        /// The getter builds a new brush from the stored r, g and b on every read. The setter
        /// ignores writes while IsEnabled is false, and stores the color and bumps newTaskID only
        /// when at least one channel differs; the incoming alpha is dropped.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if(NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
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
        /// Unlike the other setters, this one increments newTaskID on every write, even when the
        /// value is unchanged.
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

        #endregion

        /// <summary>
        /// Loading goes through PageCmd, so a load runs the same OPEN path as an explicit command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter must be a string naming an MB_BreathPageCmd member, matched without case;
        /// Enum.Parse throws for any other text, and a non-string parameter fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    // The page thread is set up only while tPage is null, so later OPEN commands
                    // reuse it; mre is set on every OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records breath as the active mode on the shared navigation view model, then
                    // bumps newTaskID as the setters do.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // After CLOSE clears IsEnabled, BreathColor writes are ignored. The page thread
                // object is kept for the next OPEN.
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Does nothing unless a connection is selected (conn_index is not -1). Otherwise it fills
        /// row writeAddr of the active device's sendBuf.data: byte 0 HEAD_CMD.MASTER_PROC, byte 1
        /// MASTER_CMD.MB, byte 2 the fixed BREATH mode, bytes 3-4 the speed, byte 7 the custom-RGB
        /// flag, and bytes 8-10 red, green and blue. Bytes 5 and 6 are not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.BREATH;
                // The speed goes low byte first: 1500 (0x05DC) gives byte 3 = 0xDC (220) and byte
                // 4 = 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each read of BreathColor builds a new brush, but all three channels come from
                // the same stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;

                // Moves to the next row and wraps at 512, so a writeAddr of 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
