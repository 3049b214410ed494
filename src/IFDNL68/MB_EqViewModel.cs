/*
 * Holds the equalizer settings in the shared NavigationViewModel.Instance.mixButtom.eq record and
 * packs them into one output report each time PageThread_Proc runs. Each setter writes the shared
 * record and increments the inherited newTaskID counter when the value changes. Most setters also
 * mirror the value onto the matching field of the current fastConnList entry when conn_index is
 * not -1. OPEN starts the page thread once, sets mre, selects the EQ mode and enables the page;
 * unloading resets mre, while CLOSE only clears IsEnabled. EQ_EXT_RESET writes fixed speeds and
 * gains to both copies and notifies bound controls by hand.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using RenraDex.Helpers;
using System.Threading;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MB_EqViewModel : ViewModelBase
    {
        private static MB_EqViewModel instance = null;
        /// <summary>
        /// The constructor is public, so instances other than the cached one can be created and
        /// installed through the Instance setter.
        /// </summary>
        public MB_EqViewModel()
        {
        }
        /// <summary>
        /// Created on the first read and cached. The setter replaces the cached object, and a new
        /// one is built only if null was stored.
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
        /// EqMode and EqButtomMode live only in the shared record; unlike the speed and gain
        /// properties, they are not mirrored onto the connection entry.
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
        /// StreamSpeed also updates eq_stream_speed on the current connection entry. That check is
        /// separate from the shared-record check, so a differing connection value is overwritten
        /// even when the shared value already matches, and newTaskID is not bumped in that case.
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
                // The && short-circuits, so fastConnList is indexed only when conn_index is not
                // -1.
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value
                    )
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                }
            }
        }
        /// <summary>
        /// SpecSpeed is mirrored into the connection's eq_spec_style field. EQ_EXT_RESET uses the
        /// same pairing when it writes 1500.
        /// </summary>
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value
                    )
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                }
            }
        }
        /// <summary>
        /// MainGain is signed. The setter keeps the connection entry's own main_gain equal to the
        /// shared value whenever conn_index is not -1.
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value
                    )
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                }
            }
        }
        /// <summary>
        /// The six SpecGain properties share one pattern: SpecGainN maps to spec_gainN in the
        /// shared record and to spec_gain[N-1] on the connection entry. SpecGain1 therefore uses
        /// index 0 and SpecGain6 uses index 5.
        /// </summary>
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value
                    )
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value
                    )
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value
                    )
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value
                    )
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value
                    )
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
                if (NavigationViewModel.Instance.conn_index != -1 &&
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value
                    )
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view sends OPEN through the inherited PageCmd, so page-thread setup and
            // mode selection happen whenever the view is loaded.
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // After an unload, mre stays reset until the next OPEN sets it again; the CLOSE case
            // below does not touch mre.
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case. A parameter that is not a string, or a name that is not in
            // MB_EqPageCmd, throws.
            MB_EqPageCmd par = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (par)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // The page thread is created on the first OPEN only; later OPENs just
                            // set mre again.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                        // Bumping newTaskID on OPEN marks the settings as changed even if no
                        // property was set.
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        this.EQ_EXT_RESET();
                    }
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Runs explorer with the ms-settings:sound URI, which opens the
                            // Windows sound settings page. Any exception from Process.Start is
                            // caught and shown in a message box instead of propagating.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer", "ms-settings:sound"));
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Can't Open Sound Setting Page");
                        }
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    {
                        // Only IsEnabled is cleared here; mre stays set, unlike the CLOSE case on
                        // the breath and gradient pages.
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Each call writes one complete row of the send ring and reads every value back
            // through the properties. When conn_index is -1 nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are fixed header values and byte 2 carries mixButtom.mode. The
                // remaining bytes are not written in index order: 7 and 8 are filled before 3 to
                // 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (this.EqMode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (this.EqButtomMode);
                // Speeds are split little-endian. StreamSpeed 12000 is 0x2EE0, giving byte 3 =
                // 0xE0 and byte 4 = 0x2E. SpecSpeed 1500 is 0x05DC, giving byte 5 = 0xDC and byte
                // 6 = 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(this.StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.SpecSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.SpecSpeed >> 8);
                // Casting a signed gain to byte keeps its two's-complement bits, so -10 is sent as
                // 0xF6 (246) and 0 as 0x00. Bytes 10 to 15 carry SpecGain1 to SpecGain6 in order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(this.MainGain);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(this.SpecGain1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(this.SpecGain2);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(this.SpecGain3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(this.SpecGain4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(this.SpecGain5);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(this.SpecGain6);
                // writeAddr advances once per complete row and wraps at 512, so the write after
                // slot 511 goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        private void EQ_EXT_RESET()
        {
            // The reset happens only when conn_index is not -1; otherwise nothing changes,
            // including the shared record. main_gain is not reset.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;

                // The connection entry receives the same values. Its spec_gain[0] to spec_gain[5]
                // are copied from the shared record just written, so the first gain becomes -10
                // and the other five become 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                // The writes above go straight to the records and skip the property setters. So
                // newTaskID is bumped once here, and bound controls are notified by hand for
                // MainGain, SpecSpeed and the six gains.
                newTaskID++;
                OnPropertyChanged("MainGain");
                OnPropertyChanged("SpecSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }
        }
        string m_TTTT;
        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is the
        /// same.
        /// </summary>
        public string TTTT
        {
            get
            {
                return m_TTTT;
            }
            set
            {
                m_TTTT = value;
                OnPropertyChanged("TTTT");
            }
        }
        private void TTTTT()
        {
            // Starts a new thread running TTT; each call starts another such thread.
            Thread t1 = new Thread(TTT);
            t1.Start();
        }
        private void TTT()
        {
            // The loop has no exit condition. About once every millisecond or more, it copies
            // CommonMusic.Instance.TestValue into TTTT, and each copy raises a property change.
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
    }
}
