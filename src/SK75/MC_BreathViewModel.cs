/*
 * Edits the breath mode's speed, color and custom-RGB flag, which live in the shared
 * NavigationViewModel.Instance.mixCircle.breath. While the page is open, it writes them as rows
 * into the active device's send ring. Setters store directly into that shared structure and
 * increment newTaskID. OPEN starts the page thread on first use, sets mre and makes BREATH the
 * current MC_Mode; CLOSE resets mre. PageThread_Proc reads the properties back on each call, so
 * every row it writes carries the current settings.
 */
using RenraDex.Helpers;
using RenraDex.Properties;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy singleton: the first read of Instance constructs it, and assigning null lets a
        /// later read construct a replacement.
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
        /// speed1 is a ushort, so the getter yields 0 to 65535 and the setter truncates; 65536 is
        /// stored as 0. newTaskID increments only on a real change.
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
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Returns a new opaque brush on each call, rebuilt from the stored channel bytes; any
        /// alpha set earlier is lost.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // Alpha is not compared, so a change to alpha alone is dropped. A null brush
                // throws NullReferenceException here.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                    )
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Every assignment increments newTaskID, even when the same byte is written again.
        /// </summary>
        public byte IsCustomRGB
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
        /// Runs PageCmd with a string fetched by key, which PageCmd_Execute must be able to parse
        /// as an MC_BreathPageCmd name.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatedStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A parameter that is not a string throws
            // InvalidCastException, and a name with no match throws ArgumentException.
            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN:
                    // Creates the page thread only on the first OPEN; later OPENs reuse it and
                    // just set mre.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Writes the shared MC_Mode, replacing the mode any other page had selected.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means there is no active connection, so the row is skipped and
            // writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Index 3 is 0x03 here; it is the only fixed header byte that differs between
                // these mode pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x03;
                // Little-endian split: speed 500 (0x01F4) gives 0xF4 at index 4 and 0x01 at index
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                // Bytes 8 to 11 hold the flag, then R, G and B. Each color read creates a new
                // brush from the same stored values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The modulo keeps writeAddr inside the 512-row buffer; 511 + 1 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
