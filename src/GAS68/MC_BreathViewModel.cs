/*
 * Keeps the breath lighting settings stored in NavigationViewModel.Instance.mixCircle.breath and
 * exposes them as a bindable speed, colour and custom-RGB flag. Each change to these settings
 * increments newTaskID. Commands arrive as strings and are parsed into MC_BreathPageCmd. OPEN
 * calls PageThreadInit(30) the first time, sets mre and sets the shared MC_Mode, while CLOSE
 * resets mre. PageThread_Proc copies the current settings into one row of the selected
 * connection's 512-row send buffer and then moves the write position on.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created instance. Assigning null through Instance makes the
        /// next read build a new view model.
        /// </summary>
        private static MC_BreathViewModel instance;
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BreathViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Reads and writes the shared breath speed1 field directly, so any other holder of
        /// mixCircle.breath sees the change at once.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    // The int is narrowed to ushort, so values outside 0..65535 wrap (70000 is
                    // stored as 4464). Because the comparison above is on int, such a value never
                    // equals the stored one, so newTaskID is incremented on each such set.
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each read builds a new SolidColorBrush from the stored r, g, b bytes, so two reads never
        /// return the same brush object.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // Compares channel by channel and ignores alpha, so a brush that differs only in
                // opacity changes nothing and does not increment newTaskID. A null brush throws
                // when value.Color is read.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike the speed and colour setters, this setter increments newTaskID even when the new
        /// value equals the stored one.
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Routes the loaded event through PageCmd, passing a command name produced by
        /// StringCalcUtil.DecryptString, so loading goes through the same parsing as any other page
        /// command.
        /// </summary>
        override public void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute(StringCalcUtil.DecryptString("T032q625r20606n2i679wi112v23z36G4918875C95J8aa94b77d75B74b0669874Ac74f12i40N"));
        }

        override public bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(Object parameter)
        {
            // The parse ignores case. A parameter that is not a string throws
            // InvalidCastException, and a string that names no MC_BreathPageCmd member throws from
            // Enum.Parse.
            MC_BreathPageCmd action = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (action)
            {
                case MC_BreathPageCmd.OPEN:
                    // The page thread is set up only while tPage is null, so opening the page
                    // again reuses the existing one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    this.mre.Set();
                    // MC_Mode is shared state on NavigationViewModel. Setting it here, before
                    // newTaskID is incremented, records breath as the active mode.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    // Only mre and IsEnabled are changed here; MC_Mode and the stored settings
                    // keep their values after closing.
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes at most one row per call. When conn_index is -1 the send buffer is left
        /// untouched.
        /// </summary>
        override public void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every write targets row writeAddr of the chosen connection's sendBuf.data. Bytes
                // 2, 6 and 7 of the row are not written here and keep whatever the row already
                // held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Byte 3 is written as the constant 3 rather than read from MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)3;
                // The speed is stored little-endian across bytes 4 and 5. For example, speed 300
                // (0x012C) gives byte 4 = 0x2C (44) and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((ushort)BreathSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BreathColor is read three times and each read builds a new brush from the stored
                // bytes. R, G and B go to bytes 9, 10 and 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Advancing and then taking the value modulo 512 wraps the write position, so
                // after row 511 the next write goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
