/*
 * Exposes the spectrum-mode background light settings as bindable properties backed by
 * NavigationViewModel.Instance.mixCircle.eq. The speed and gain setters also copy the value into
 * the current fastConnList entry whenever conn_index is not -1. Setters increment newTaskID only
 * when the stored value changes. PageCmd drives the page: OPEN creates the page thread once, sets
 * mre and switches MC_Mode to EQ; SET_RECORD_DEVICE opens the Windows sound control panel; CLOSE
 * disables the page; and EQ_EXT_RESET restores the default speeds and gains. Each PageThread_Proc
 * cycle packs mode, speeds and gains into the next send ring-buffer slot. Unloading resets mre.
 */
using RenraDex.Helpers;
using System;
using System.Diagnostics;
using System.Timers;

using System.Threading;

namespace RenraDex.Keyboard.Mon65
{
    //
    //背景灯光的光谱模式的ViewModel
    //
        
    public class MC_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get and shared by every caller; the setter replaces the instance,
        /// and setting null makes the next get build a new one.
        /// </summary>
        public static MC_EqViewModel Instance
        {
            get
            {
                if (_Instance == null) _Instance = new MC_EqViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static MC_EqViewModel _Instance;//背景光谱ViewModel实例

        //背景灯光光谱模式
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.mode;
            }
            set
            {
                // Compares first so that setting the same mode again does not increment newTaskID.
                if (NavigationViewModel.Instance.mixCircle.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.mode = value;
                    newTaskID++;
                }
            }
        }
            

        //背景光谱底色
        public byte EqButtomMode
        {
            // EqButtomMode travels in byte 8 of each sent slot, next to EqMode in byte 7.
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.buttomMode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
            
        //背景光谱滚动速度
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.stream_speed;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.stream_speed != value)
                {
                    // The value is stored in the shared eq record, and newTaskID is bumped, only
                    // on a real change; the copy into the connection below runs on every set.
                    NavigationViewModel.Instance.mixCircle.eq.stream_speed = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // The connection's eq_stream_speed is updated only while a device is selected
                    // (conn_index not -1), so a value set while disconnected reaches only
                    // mixCircle.eq.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
            
        //背景光谱特效速度
        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_speed;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_speed = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // This setter mirrors SpecSpeed into the connection's eq_spec_style field,
                    // which EQ_EXT_RESET also sets to 1500.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
            
        //背景光谱 主色亮度
        public sbyte MainGain
        {
            get
            {
                // Gains are sbyte, in the range -128 to 127; the send cycle casts them to byte, so
                // negative values go out as their two's-complement bit pattern.
                return NavigationViewModel.Instance.mixCircle.eq.main_gain;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.main_gain = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // The connection copy of MainGain lives in main_gain, apart from the spec_gain
                    // array.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
            
        //背景光谱 特效灯亮度 --- 1
        public sbyte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_gain1;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_gain1 = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // SpecGain1 to SpecGain6 map in order onto spec_gain[0] to spec_gain[5] of the
                    // current connection, so index i holds SpecGain(i+1).
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }

        //背景光谱 特效灯亮度 --- 2
        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_gain2;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_gain2 = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
            
        //背景光谱 特效灯亮度 --- 3
        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_gain3;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_gain3 = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
            
        //背景光谱 特效灯亮度 --- 4
        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_gain4;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_gain4 = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
            
        //背景光谱 特效灯亮度 --- 5
        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_gain5;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_gain5 = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
            
        //背景光谱 特效灯亮度 --- 6
        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.eq.spec_gain6;
            }
            set
            {
                //设置
                if (NavigationViewModel.Instance.mixCircle.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixCircle.eq.spec_gain6 = value;
                    newTaskID++;
                }
                //传输
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }

        //背景灯光光谱的LoadedCmd命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same path as an explicit OPEN command.
            PageCmd.Execute("OPEN");//执行打开背景灯光光谱的PageCmd命令
        }

        //背景灯光光谱的UnloadedCmd命令
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading is the only place in this class that resets mre, because CLOSE leaves it
            // set.
            mre.Reset();
        }

        //背景灯光光谱的PageCmd命令
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_EqPageCmd member, matched
            // case-insensitively; a non-string throws InvalidCastException and an unknown name
            // throws ArgumentException.
            switch ((MC_EqPageCmd)Enum.Parse(typeof(MC_EqPageCmd), (String)parameter,true))
            {
                //打开背景灯光光谱
                case MC_EqPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so the thread is set up once;
                    // each later OPEN only sets mre, reselects EQ and bumps newTaskID.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.EQ;//切换到Mc的光谱模式
                    newTaskID++; //发送一次Mc信息

                    //至少发送一次
                    IsEnabled = true;
                    break;

                // SET_RECORD_DEVICE changes no model state and does not touch mre, IsEnabled or
                // newTaskID.
                case MC_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Starts control with mmsys.cpl,,1, which opens the Windows Sound
                            // control panel at tab index 1.
                            var theProc = Process.Start(new ProcessStartInfo
                            {
                                FileName = "control",
                                Arguments = "mmsys.cpl,,1"
                            });
                        }
                        catch
                        {
                            // A failure to start the process is caught and reported in a message
                            // box instead of propagating out of the command.
                            System.Windows.MessageBox.Show("无法弹出[切换录音设备]窗口");
                        }
                        break;
                    }

                //关闭背景灯光光谱
                case MC_EqPageCmd.CLOSE:
                    // CLOSE only clears IsEnabled; mre stays set until UnloadedCmd resets it.
                    IsEnabled = false;//关闭背景灯光光谱页面  
                    break;


                //EQ值复位
                case MC_EqPageCmd.EQ_EXT_RESET:
                    //没有设备就不复位
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        //模式复位
                        NavigationViewModel.Instance.mixCircle.eq.stream_speed = 12000;
                        // The reset writes the defaults straight into mixCircle.eq rather than
                        // through the property setters, which bypasses their change checks and
                        // per-property newTaskID bumps; a single increment follows once everything
                        // is written. Mode, bottom mode and MainGain keep their values.
                        NavigationViewModel.Instance.mixCircle.eq.spec_speed = 1500;
                        NavigationViewModel.Instance.mixCircle.eq.spec_gain1 = -10;
                        NavigationViewModel.Instance.mixCircle.eq.spec_gain2 = 0;
                        NavigationViewModel.Instance.mixCircle.eq.spec_gain3 = 0;
                        NavigationViewModel.Instance.mixCircle.eq.spec_gain4 = 0;
                        NavigationViewModel.Instance.mixCircle.eq.spec_gain5 = 0;
                        NavigationViewModel.Instance.mixCircle.eq.spec_gain6 = 0;

                        //传输
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                        // The connection copy is written too. The gains are read back from the eq
                        // fields just reset, so both sides hold the same values; for example,
                        // spec_gain[0] becomes -10.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixCircle.eq.spec_gain1;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixCircle.eq.spec_gain2;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixCircle.eq.spec_gain3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixCircle.eq.spec_gain4;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixCircle.eq.spec_gain5;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixCircle.eq.spec_gain6;
                        newTaskID++;//发送一次新数据给键盘
                        // Because the fields were written directly, each affected property is
                        // announced by name so that bound controls re-read it; MainGain is not
                        // announced because the reset does not change it.
                        NotifyPropertyChanged("StreamSpeed");
                        NotifyPropertyChanged("SpecSpeed");
                        NotifyPropertyChanged("SpecGain1");
                        NotifyPropertyChanged("SpecGain2");
                        NotifyPropertyChanged("SpecGain3");
                        NotifyPropertyChanged("SpecGain4");
                        NotifyPropertyChanged("SpecGain5");
                        NotifyPropertyChanged("SpecGain6");
                    }

                    // With conn_index at -1 the reset does nothing at all, including to the model.
                    break;

            }
        }

        //背景灯光光谱的PageThread线程的一个Cycle函数
        public override void PageThread_Proc()
        {
            // Fills one ring-buffer slot per cycle, and only while a device is selected; with
            // conn_index at -1 nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Byte 2 is read from mixCircle.mode at the time of each cycle.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixCircle.mode;//background_lights_mode
                // The bytes are not filled in index order, with 7 and 8 set before 3 to 6; only
                // the final layout matters, because writeAddr moves after all of them are set.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;
                // Speeds go low byte first. StreamSpeed 12000 (0x2EE0) gives 0xE0 in byte 3 and
                // 0x2E in byte 4, and SpecSpeed 1500 (0x05DC) gives 0xDC in byte 5 and 0x05 in
                // byte 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(StreamSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);
                // Casting an sbyte gain to byte keeps its bit pattern, so the reset value -10 is
                // sent as 246 (0xF6) and 0 as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;
                // writeAddr advances only after the whole slot is written and wraps at 512, so
                // slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr%= 512;
            }
        }




        //显示声音数据的测试
        public string TTTT
        { get{ return _TTTT;}
            // The setter does not compare, so every assignment raises a TTTT change notification,
            // even for an equal string.
            set {
                _TTTT = value;
                NotifyPropertyChanged("TTTT");
            }

        }
        private string _TTTT;
    

        //传递音频的测试
        private void StartTestThread()
        {

        
            // Starts TestThreadProc on its own thread; that loop never returns, so the thread
            // keeps running once started.
            Thread testThread = new Thread(  TestThreadProc);
            testThread.Start();
        }


        private void TestThreadProc()   
        {
            // Each pass copies CommonMusic.Instance.TestValue into TTTT and then sleeps 1 ms, so a
            // notification is raised on every pass whether or not the value changed.
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
        }
}
