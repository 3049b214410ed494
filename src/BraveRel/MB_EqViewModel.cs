/*
 * Exposes the equaliser settings kept in mix_buttom.eq on NavigationViewModel and writes them into
 * the current connection's send buffer. Most setters keep two copies in step. In the shared eq
 * block a change raises newTaskID to flag the page thread. The matching field of the connected
 * fastConnList entry is written only when conn_index is not -1. PageThread_Proc reads the values
 * back through the properties and packs one 16-column row, and resetEQParam writes defaults into
 * both copies at once. A separate thread started on first load keeps TTTT in step with
 * CommonMusic.Instance.TestValue.
 */
using RenraDex.Helpers;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_EqViewModel : ViewModelBase
    {
        private static MB_EqViewModel _Instance;
        /// <summary>
        /// Creates one shared instance on first read; the setter can replace it.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_EqViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Kept only in the shared eq block, with no per-connection copy. Sent in column 7; a
        /// change raises newTaskID.
        /// </summary>
        public byte Mode
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.mode = value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Like Mode, it has no per-connection copy; sent in column 8.
        /// </summary>
        public byte SpecIndex
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.fre_num;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.fre_num != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.fre_num = value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Sent little-endian in columns 3 and 4. The per-connection copy is checked apart from the
        /// shared one, so it is brought in line even when the shared value already matched.
        /// </summary>
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.stream_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.stream_speed = value;
                    newTaskID++;
                }
                // When conn_index is -1 only the shared copy changes, and nothing is sent until
                // the page thread runs with a connection.
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                }
            }
        }

        /// <summary>
        /// Sent little-endian in columns 5 and 6. Its per-connection copy is the field
        /// eq_spec_style.
        /// </summary>
        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_speed = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                }
            }
        }

        /// <summary>
        /// Signed gain, sent as its two's-complement byte in column 9; e.g. -1 becomes 0xFF.
        /// resetEQParam leaves it unchanged.
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.main_gain;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.main_gain = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                }
            }
        }

        /// <summary>
        /// The six gains map to spec_gain[0] to [5] of the connection and to columns 10 to 15 of
        /// the row. Each follows the same two-copy update as StreamSpeed.
        /// </summary>
        public sbyte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain1;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                }
            }
        }
        /// <summary>
        /// Second gain: spec_gain[1] and column 11.
        /// </summary>
        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain2;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                }
            }
        }
        /// <summary>
        /// Third gain: spec_gain[2] and column 12.
        /// </summary>
        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain3;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                }
            }
        }
        /// <summary>
        /// Fourth gain: spec_gain[3] and column 13.
        /// </summary>
        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain4;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                }
            }
        }
        /// <summary>
        /// Fifth gain: spec_gain[4] and column 14.
        /// </summary>
        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain5;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                }
            }
        }
        /// <summary>
        /// Sixth gain: spec_gain[5] and column 15, the highest column PageThread_Proc writes.
        /// </summary>
        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain6;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 = value;
                    newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Starts the polling thread on the first load, before the page is opened.
            test_thread_init();
            // OPEN then starts or resumes the page thread as for a command.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Only pauses the page thread; newTaskID and oldTaskID are left as they are, and the test
        /// thread keeps running.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // An unknown command string makes Enum.Parse throw; case is ignored.
            MB_EqPageCmd pageCmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(30);   //线程初始化
                        }
                        mre.Set();   //线程工作
                        // Switches the shared mode to EQ and flags a send of the current EQ
                        // settings.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_EqPageCmd.SET_RECORD_DEVICE:   // 打开声音设置界面
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo("control", "mmsys.cpl sounds"));  //第一个参数是exe文件名 ，第二个是你要的参数。
                        }
                        catch
                        {
                            // A failure to start the process is caught and reported in a message
                            // box rather than passed on.
                            System.Windows.MessageBox.Show("声音设置界面打开失败！");
                        }
                        break;
                    }
                case MB_EqPageCmd.CLOSE:
                    {
                        // Closing leaves the page thread running; only IsEnabled changes.
                        IsEnabled = false;
                        break;
                    }
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        // Restores default speeds and gains; see resetEQParam.
                        resetEQParam();
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes nothing when conn_index is -1. Otherwise it fills one row: columns 0 and 1 get
        /// fixed bytes, 2 gets mix_buttom.mode, 3 and 4 StreamSpeed and 5 and 6 SpecSpeed (low byte
        /// first), 7 Mode, 8 SpecIndex, 9 MainGain, and 10 to 15 the six gains. Example:
        /// StreamSpeed 12000 = 0x2EE0 gives 0xE0 then 0x2E, and SpecGain1 -10 casts to 0xF6. The
        /// columns are filled out of numeric order, but each is set once before writeAddr advances
        /// modulo 512.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    1] = 0x05;
                // Column 2 comes from the shared mix_buttom.mode rather than a fixed byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = NavigationViewModel.Instance.mix_buttom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    7] = Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    8] = SpecIndex;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    6] = (byte)(SpecSpeed >> 8);
                // Signed values are cast to byte, keeping their bit pattern: -128 to -1 become
                // 0x80 to 0xFF.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    15] = (byte)SpecGain6;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Does nothing without a connection. It writes the defaults straight into both copies,
        /// bypassing the setters so that newTaskID rises only once, then raises change
        /// notifications so bound controls read the new values. Mode, SpecIndex and MainGain keep
        /// their values and get no notification.
        /// </summary>
        void resetEQParam()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Defaults: stream speed 12000, spec speed 1500, first gain -10 and the other five
                // gains 0.
                NavigationViewModel.Instance.mix_buttom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mix_buttom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 = 0;

                // The connection copies get the same defaults, so both copies match after a reset.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = -10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;

                // One flag covers all eight changes, so the page thread sends them in a single
                // row.
                newTaskID++;

                // The notifications come after the values are stored, so any property read they
                // cause already sees the defaults.
                RaisePropertyChanged("StreamSpeed");
                RaisePropertyChanged("SpecSpeed");
                RaisePropertyChanged("SpecGain1");
                RaisePropertyChanged("SpecGain2");
                RaisePropertyChanged("SpecGain3");
                RaisePropertyChanged("SpecGain4");
                RaisePropertyChanged("SpecGain5");
                RaisePropertyChanged("SpecGain6");
            }
        }

        private string _TTTT;
        /// <summary>
        /// Set only by the test thread. Every assignment raises PropertyChanged, whether or not the
        /// value changed.
        /// </summary>
        public string TTTT
        {
            get
            {
                return this._TTTT;
            }
            set
            {
                this._TTTT = value;
                this.RaisePropertyChanged("TTTT");
            }
        }

        /// <summary>
        /// Created once by test_thread_init and never replaced or cleared.
        /// </summary>
        private Thread testThread;

        void test_thread_init()
        {
            // The null check means repeated page loads start only one thread.
            if (testThread != null)
            {
                return;
            }
            testThread = new Thread(new ThreadStart(test_thread_proc));
            testThread.Start();
        }

        /// <summary>
        /// Copies CommonMusic.Instance.TestValue into TTTT, sleeping 1 ms between copies. The loop
        /// has no exit condition, so it runs for the life of the thread.
        /// </summary>
        void test_thread_proc()
        {
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
    }
}
