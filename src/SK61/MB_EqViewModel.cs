/*
 * Binds the audio-equalizer settings in NavigationViewModel.Instance.mixButtom.eq to the view and
 * sends them to the keyboard as one HID send-buffer row per PageThread_Proc call. The speed and
 * gain setters write the shared eq store and increment newTaskID on a real change. When conn_index
 * is not -1 they also mirror the value into the active fastConnList entry. PageCmd OPEN, issued
 * from LoadedCmd_Execute, calls PageThreadInit once, sets mre, writes 0x01 to MB_Mode and enables
 * the page; UnloadedCmd_Execute resets mre, while CLOSE only clears IsEnabled. EQ_EXT_RESET
 * restores default speeds and gains in both stores and notifies the bindings.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.SK61
{
    public class MB_EqViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Uses the same lazy, unlocked singleton pattern as the other page view models; assigning
        /// null makes the next read create a fresh instance.
        /// </summary>
        static MB_EqViewModel _instance = null;
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_EqViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// EqMode and EqButtomMode live only in mixButtom.eq; unlike the speeds and gains, they are
        /// not mirrored into the connection entry.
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
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Sent at column 8 of each row. The value is compared before newTaskID is bumped, so
        /// selecting the same mode again changes nothing.
        /// </summary>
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
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// The mirror step below runs whether or not the stored value changed, so it also brings a
        /// connection entry that differs from mixButtom.eq back into line. Only the store change
        /// increments newTaskID.
        /// </summary>
        public UInt16 StreamSpeed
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        /// <summary>
        /// SpecSpeed is mirrored into the connection entry's eq_spec_style field.
        /// </summary>
        public UInt16 SpecSpeed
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        /// <summary>
        /// Gains are signed bytes that PageThread_Proc casts to byte, so -10 is sent as 246 in
        /// two's complement.
        /// </summary>
        public SByte MainGain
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        /// <summary>
        /// SpecGain1 to SpecGain6 map in order to spec_gain indices 0 to 5 of the active connection
        /// entry and to columns 10 to 15 of the send row.
        /// </summary>
        public SByte SpecGain1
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }
        public SByte SpecGain2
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
        public SByte SpecGain3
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
        public SByte SpecGain4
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        public SByte SpecGain5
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        public SByte SpecGain6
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
                    this.newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Passes OPEN's numeric value as a string, which the Enum.Parse call in PageCmd_Execute
        /// accepts.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(((Int32)MB_EqPageCmd.OPEN).ToString());
        }

        /// <summary>
        /// Only resets mre and leaves IsEnabled as it was, because on this page IsEnabled is
        /// cleared by CLOSE instead.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, as on the other pages; an unknown name throws from Enum.Parse
            // before any case runs.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (String)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    // The thread is set up only while tPage is still null, so opening the page
                    // again reuses it.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Each page writes its own code to MB_Mode on OPEN: 0x01 here, 0x03 for breath
                    // and 0x04 for gradient.
                    NavigationViewModel.Instance.MB_Mode = 0x01;
                    this.newTaskID++;
                    this.IsEnabled = true;
                    break;
                // Starts the Control Panel sound applet through control.exe, and the ",,1"
                // argument selects its second tab, the recording devices list. Any exception from
                // Process.Start is caught and reported in a message box saying that opening the
                // Windows recording-device window failed.
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("control", "mmsys.cpl,,1"));
                    }
                    catch
                    {
                        MessageBox.Show("打开windows录制设备窗口失败！");
                    }                    
                    break;

                // CLOSE leaves mre as it is; on this page only UnloadedCmd_Execute resets it.
                case MB_EqPageCmd.CLOSE:                    
                    this.IsEnabled = false;
                    break;

                // The reset happens only when a connection is active; with conn_index at -1,
                // EQ_EXT_RESET does nothing.
                case MB_EqPageCmd.EQ_EXT_RESET:
                    this.EQ_EXT_RESET();
                    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Skipped while conn_index is -1. It fills columns 0 to 15 of the row at writeAddr: two
        /// fixed bytes, then mixButtom.mode at column 2, the two speeds little-endian in columns
        /// 3-4 and 5-6, EqMode and EqButtomMode at 7 and 8, and the seven gains at 9 to 15. The
        /// order of the writes within the row does not matter, because writeAddr advances only
        /// after all of them.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.EqButtomMode;

                // With the reset value 12000 (0x2EE0), column 3 gets 0xE0 and column 4 gets 0x2E.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed >> 8);

                // The reset value 1500 (0x05DC) goes out as 0xDC and then 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)this.SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.SpecSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)this.MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)this.SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)this.SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)this.SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)this.SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)this.SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)this.SpecGain6;
                // Wraps from row 511 back to row 0. The result is a 512-row ring that the breath
                // and gradient pages also write into for the same connection.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Runs only while a connection is active. It writes defaults straight to the backing store
        /// and bypasses the property setters, so it increments newTaskID once itself. It then
        /// raises PropertyChanged for the eight affected properties so that bound controls read
        /// them again. EqMode, EqButtomMode and MainGain are left unchanged.
        /// </summary>
        void EQ_EXT_RESET()
        {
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


                // The connection entry gets the same defaults, and the gains are copied from the
                // store just written, so the two stay identical.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;


                this.newTaskID++;

                // Without these notifications, bound controls have no signal that the backing
                // values changed.
                this.OnPropertyChanged("StreamSpeed");
                this.OnPropertyChanged("SpecSpeed");
                this.OnPropertyChanged("SpecGain1");
                this.OnPropertyChanged("SpecGain2");
                this.OnPropertyChanged("SpecGain3");
                this.OnPropertyChanged("SpecGain4");
                this.OnPropertyChanged("SpecGain5");
                this.OnPropertyChanged("SpecGain6");
            }


        }

        /// <summary>
        /// Backing field for TTTT. Its setter raises PropertyChanged on every assignment, even when
        /// the value is the same.
        /// </summary>
        private String _testValue;
        public String TTTT { get { return _testValue; } set { _testValue = value; this.OnPropertyChanged("TTTT"); } }

        /// <summary>
        /// Starts a thread that copies CommonMusic.Instance.TestValue into TTTT in a loop, with a 1
        /// ms sleep between copies; the loop never exits on its own.
        /// </summary>
        private void TestGetData()
        {
            System.Threading.Thread th = new System.Threading.Thread(TestGetDataThreadProc);
            th.Start();
        }

        private void TestGetDataThreadProc()
        {
            while (true)
            {
                this.TTTT = CommonMusic.Instance.TestValue;
                System.Threading.Thread.Sleep(1);
            }
        }

    }
}
