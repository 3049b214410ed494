/*
 * Keeps the equalizer settings in the shared NavigationViewModel.Instance.mixButtom.eq record,
 * mirrors most of them into the selected connection's own fields, and packs them into that
 * connection's send buffer. Each setter writes the shared record and bumps newTaskID only on a
 * real change. While a connection is selected, it then copies the value into the matching
 * connection field. The command handler opens the page the way the other mode pages do. It can
 * also open the Windows Sound panel, pick one of two spectrum styles and reset the secondary
 * settings to defaults. PageThread_Proc writes one report slot per call.
 */
using RenraDex.Helpers;
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    public class MB_EqViewModel : ViewModelBase
    {
        static MB_EqViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter can replace the shared instance.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_EqViewModel();
                }
                return MB_EqViewModel._Instance;
            }
            set { MB_EqViewModel._Instance = value; }
        }
        /// <summary>
        /// Only a changed value is stored and bumps newTaskID. The selected connection's spec_count
        /// is then set to 18 for mode 2 and to 6 for any other mode, such as 0 or 1.
        /// </summary>
        public byte EqMode
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.mode; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
                    // Without a connection, spec_count is left as it was. Setting the same mode
                    // again later does not reapply it, because the change check above skips the
                    // whole block.
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == 2)//高级模式
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 18;
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Kept only in the shared record, with no connection copy. In this file it reaches the
        /// device as byte 9 of the report.
        /// </summary>
        public byte EqButtomMode
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.buttomMode; }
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
        /// The shared value and the connection's eq_stream_speed are checked separately. The
        /// connection copy is synced on every set, even when the shared value already matched and
        /// newTaskID was not bumped.
        /// </summary>
        public UInt16 StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.stream_speed; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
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
        /// Follows the StreamSpeed pattern, but the value lands in the connection's eq_spec_style
        /// field. STYLE_DYANMIC sets it to 1 and STYLE_SLOW sets it to 2.
        /// </summary>
        public UInt16 SpecSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_speed; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;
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
        /// The signed gain is kept in the shared record and mirrored into the connection's
        /// main_gain. EQ_EXT_RESET leaves it untouched.
        /// </summary>
        public SByte MainGain
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.main_gain; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;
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
        /// SpecGain1 through SpecGain6 map onto spec_gain[0] through spec_gain[5] of the selected
        /// connection. Each follows the StreamSpeed pattern of a change-checked shared write plus
        /// an always-synced connection copy.
        /// </summary>
        public SByte SpecGain1
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;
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
        /// <summary>
        /// Mirrors into spec_gain[1].
        /// </summary>
        public SByte SpecGain2
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID++;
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
        /// <summary>
        /// Mirrors into spec_gain[2].
        /// </summary>
        public SByte SpecGain3
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain3; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID++;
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
        /// <summary>
        /// Mirrors into spec_gain[3].
        /// </summary>
        public SByte SpecGain4
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain4; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID++;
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
        /// <summary>
        /// Mirrors into spec_gain[4].
        /// </summary>
        public SByte SpecGain5
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain5; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID++;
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
        /// <summary>
        /// Mirrors into spec_gain[5], the last entry written by these setters.
        /// </summary>
        public SByte SpecGain6
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain6; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID++;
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
        /// The getter and setter invert the value to and from
        /// MixEQ.Instance._is_device_manual.
        /// </summary>
        public bool IsSoundDeviceAuto
        {
            // The property raises no change notification itself, and MixEQ.Instance holds the only
            // state.
            get {  return !MixEQ.Instance._is_device_manual; }
            set { MixEQ.Instance._is_device_manual = !value; }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the OPEN command.
            this.PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading only resets mre; IsEnabled is cleared by the CLOSE command instead.
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command name is parsed case-insensitively. A non-string parameter fails the
            // cast, and an unknown name makes Enum.Parse throw.
            MB_EqPageCmd command = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);

            switch (command)
            {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so repeated OPEN commands
                    // reuse what the first one set up.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // EQ becomes the shared mode. PageThread_Proc copies mixButtom.mode into byte
                    // 2, so that byte follows whatever mode is current.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Opens the Windows Sound control panel through control with tab index 1
                        // selected.
                        Process.Start("control", " mmsys.cpl,,1");//打开录音设备
                    }
                    catch
                    {
                        // Any failure to start it is caught and answered with a message box asking
                        // the user to turn on the Windows audio service.
                        System.Windows.MessageBox.Show("请开启Windows音频服务");
                    }
                    break;
                // Both styles go through the SpecSpeed setter. The connection's eq_spec_style is
                // therefore updated, and newTaskID bumps only if the value actually changes.
                case MB_EqPageCmd.STYLE_DYANMIC:
                    this.SpecSpeed = 1;
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    this.SpecSpeed = 2;
                    break;
                case MB_EqPageCmd.CLOSE:
                    // Unlike OPEN's counterpart on the other pages, CLOSE leaves mre as it is;
                    // UnloadedCmd_Execute is where this page resets it.
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    //重置其他参数为默认值
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        // The reset does nothing without a connection. Fields are written directly
                        // rather than through the setters, so newTaskID is bumped once for the
                        // whole reset instead of up to eight times. EqMode, EqButtomMode and
                        // MainGain keep their values.
                        NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                        NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1;
                        NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = 0;
                        NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                        NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                        NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                        NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                        NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;
                        // The connection copies are written unconditionally with the defaults just
                        // stored: stream speed 500, spectrum style 1 and all six gains 0.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                        newTaskID++;

                        // Because the setters were bypassed, change notifications are raised by
                        // hand so bound controls reread all eight reset values.
                        RaisePropertyChanged("StreamSpeed");
                        RaisePropertyChanged("SpecSpeed");
                        RaisePropertyChanged("SpecGain1");
                        RaisePropertyChanged("SpecGain2");
                        RaisePropertyChanged("SpecGain3");
                        RaisePropertyChanged("SpecGain4");
                        RaisePropertyChanged("SpecGain5");
                        RaisePropertyChanged("SpecGain6");
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written and writeAddr stays put while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 takes mixButtom.mode rather than a fixed EQ value, unlike the donut and
                // FPS pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Bytes are not filled in index order. Byte 3 is never written and keeps whatever
                // that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = EqButtomMode;
                // Both speeds go low byte first: a StreamSpeed of 500 gives 244 in byte 4 and 1 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(SpecSpeed >> 8);
                // Signed gains are cast to byte in two's complement, so -3 is sent as 253.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)MainGain;

                // Bytes 11 to 16 carry the six spectrum gains in order, SpecGain1 first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)SpecGain6;
                // The slot is complete before writeAddr advances. The modulo wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        string _TTTT;
        /// <summary>
        /// The setter raises a change notification on every set, even when the string is unchanged.
        /// </summary>
        public string TTTT
        {
            get { return _TTTT; }
            set 
            { 
                _TTTT = value;RaisePropertyChanged("TTTT");
            }
        }
        /// <summary>
        /// Each call starts ThreadTest on a new thread.
        /// </summary>
        void PlayMusic()
        {
            Thread mThread = new Thread(new ThreadStart(ThreadTest));
            mThread.Start();                                 //启动当前线程
        }
        private void ThreadTest()
        {
            // The loop has no exit condition. Each pass copies CommonMusic.Instance.TestValue into
            // TTTT, which raises a TTTT change, and then sleeps 1 ms.
            while(true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
    }
}
