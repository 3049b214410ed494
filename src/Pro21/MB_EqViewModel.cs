/*
 * Binds the EQ lighting settings to the UI and stores them in
 * NavigationViewModel.Instance.mixButtom.eq. The settings are EqMode, EqButtomMode, two speeds, a
 * main gain and six spectrum gains. When conn_index is not −1, the speeds and gains are also
 * mirrored into the active fastConnList entry. Setters bump newTaskID when the mixButtom value
 * changes. PageCmd handles OPEN, CLOSE, EQ_EXT_RESET and SET_RECORD_DEVICE, which opens the
 * Windows Sound control panel; page unload resets mre. PageThread_Proc fills bytes 0–15 of one
 * send-ring row, and EqExtReset restores default speeds and spectrum gains and then raises change
 * notifications for them.
 */
using RenraDex.Helpers;
using System.Diagnostics;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Pro21
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Public wrapper around the inherited OnPropertyChanged so callers can raise change
        /// notifications. EqExtReset and TTTT use it.
        /// </summary>
        public void NotifyPropertyChahged(string name) => OnPropertyChanged(name);
        private static MB_EqViewModel instance = null;
        /// <summary>
        /// Created on the first read. Assigning null makes the next read build a fresh instance.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_EqViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Stored only in mixButtom.eq. Neither this nor EqButtomMode has a per-connection copy,
        /// unlike the speed and gain properties.
        /// </summary>
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
                }
            }
        }
        public byte EqButtomMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The setter makes two independent checks. newTaskID tracks only mixButtom.eq, while the
        /// connection's eq_stream_speed is updated whenever it differs. A value already in
        /// mixButtom but not yet in the connection is therefore mirrored without bumping newTaskID.
        /// </summary>
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }

            }
        }
        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;
                }
                // SpecSpeed is mirrored into the connection's eq_spec_style field. EqExtReset
                // writes the same pair.
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
            }
        }
        /// <summary>
        /// The gain is an sbyte from −128 to 127. PageThread_Proc sends it reinterpreted as a byte,
        /// so −10 goes out as 246.
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.main_gain;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
            }
        }
        public sbyte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;
                }
                // SpecGain1 to SpecGain6 map in order to the connection's spec_gain[0] to
                // spec_gain[5] and to row bytes 10–15.
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
            }
        }
        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
            }
        }
        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
            }
        }
        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
            }
        }
        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
            }
        }
        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page routes through PageCmd, so OPEN's thread setup and mode selection
            // happen in one place.
            PageCmd.Execute(MB_EqPageCmd.OPEN.ToString());
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading the page resets mre. CLOSE below leaves mre alone, so in this class mre is
            // reset only here.
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter fails the cast.
            var p = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (p)
            {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so a second OPEN reuses
                    // the existing setup.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // mmsys.cpl is the Windows Sound control panel, and the ",1" argument
                        // opens it on its Recording tab.
                        ProcessStartInfo start = new ProcessStartInfo("mmsys.cpl", ",1");
                        Process.Start(start);
                    }
                    catch
                    {
                        // Any exception from building or starting the process is caught here and
                        // reported in a message box instead of propagating.
                        MessageBox.Show("Cannot open record device settings window using default command,please do it by yourself. ");
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    // EqExtReset does nothing when no connection is active, so this command has no
                    // effect while disconnected.
                    EqExtReset();
                    break;
                default:
                    break;
            }
        }

        public MB_EqViewModel()
        {
        }

        public override void PageThread_Proc()
        {
            // Row layout: bytes 0–1 are the fixed 8 and 5, byte 2 is mixButtom.mode, bytes 3–4 are
            // StreamSpeed and bytes 5–6 are SpecSpeed (both little-endian). Byte 7 is EqMode, byte
            // 8 is EqButtomMode, byte 9 is MainGain and bytes 10–15 are the spectrum gains. The
            // write order inside the row is free because writeAddr moves only at the end.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;
                // With the reset default 12000 (0x2EE0), byte 3 = 224 and byte 4 = 46, since 46 ×
                // 256 + 224 = 12000.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);
                // The casts from sbyte to byte reinterpret the bits and do not clamp, so −10 is
                // sent as 246 and 5 as 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;
                // Advancing and wrapping writeAddr modulo 512 moves the next row to a fresh slot;
                // after slot 511 it returns to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Writes the fields directly instead of going through the setters. The connection copy is
        /// therefore set explicitly, newTaskID is bumped once rather than per field, and the eight
        /// notifications make bound controls re-read. EqMode, EqButtomMode and MainGain keep their
        /// values.
        /// </summary>
        private void EqExtReset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Defaults: stream speed 12000, spectrum speed 1500, first spectrum gain −10 and
                // the other five gains 0.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                // The connection gains are copied from the mixButtom values just reset, so both
                // sides end up equal.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                newTaskID++;
                // Needed because direct field writes raise no notification; without these calls
                // the sliders would keep showing the old values.
                NotifyPropertyChahged("StreamSpeed");
                NotifyPropertyChahged("SpecSpeed");
                NotifyPropertyChahged("SpecGain1");
                NotifyPropertyChahged("SpecGain2");
                NotifyPropertyChahged("SpecGain3");
                NotifyPropertyChahged("SpecGain4");
                NotifyPropertyChahged("SpecGain5");
                NotifyPropertyChahged("SpecGain6");
            }
        }
        private string tttt;
        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string TTTT
        {
            get
            {
                return tttt;
            }
            set
            {
                tttt = value;
                NotifyPropertyChahged("TTTT");
            }
        }
    }
}
