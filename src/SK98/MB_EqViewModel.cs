/*
 * Exposes the mix button's equalizer settings for binding and streams them to the connected
 * keyboard. Each property reads and writes NavigationViewModel.Instance.mixButtom.eq and
 * increments newTaskID only when the stored value changes. The speed and gain properties also copy
 * their value into the selected fastConnList entry. PageCmd_Execute handles OPEN, CLOSE, opening
 * the system sound dialog and restoring default speeds and gains, while unloading the page resets
 * mre. PageThread_Proc packs all settings into the next slot of the device's send ring buffer and
 * advances the write index.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_EqViewModel : ViewModelBase
    {
        //单列自引用
        private static MB_EqViewModel _instance = null;
        /// <summary>
        /// The instance is built lazily on the first read. A null assignment makes the next read
        /// create a new one.
        /// </summary>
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
        /// Mode and button mode live only in the shared eq record; unlike the speed and gain
        /// properties, they are not copied into the connection entry.
        /// </summary>
        public byte EqMode
        {
            get => NavigationViewModel.Instance.mixButtom.eq.mode;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID += 1;
                }
            }
        }
        public byte EqButtomMode
        {
            get => NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// The record update and the newTaskID bump happen only on a change. The copy into the
        /// selected connection entry is compared separately, so an entry that differs from the
        /// record is brought back in line even when the record already holds the value.
        /// </summary>
        public ushort StreamSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID += 1;
                }
                // With conn_index at -1, only the record is updated and no connection entry is
                // touched.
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
        /// The spec speed is copied into the connection entry's eq_spec_style field.
        /// </summary>
        public ushort SpecSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID += 1;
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
        /// Gains are signed bytes. PageThread_Proc sends each one as its two's-complement byte, so
        /// -11 goes out as 0xF5.
        /// </summary>
        public sbyte MainGain
        {
            get => NavigationViewModel.Instance.mixButtom.eq.main_gain;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID += 1;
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
        /// SpecGain1 through SpecGain6 map in order to spec_gain[0] through spec_gain[5] of the
        /// connection entry. Each follows the same record-then-entry pattern as StreamSpeed.
        /// </summary>
        public sbyte SpecGain1
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID += 1;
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
        public sbyte SpecGain2
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID += 1;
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
        public sbyte SpecGain3
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID += 1;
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
        public sbyte SpecGain4
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID += 1;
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
        public sbyte SpecGain5
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID += 1;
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
        public sbyte SpecGain6
        {
            get => NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID += 1;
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
        /// Loading the page runs the same path as an explicit OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_EqPageCmd.OPEN.ToString());
        }

        /// <summary>
        /// mre is reset here on unload, whereas the CLOSE command leaves mre as it is and only
        /// clears IsEnabled.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_EqPageCmd member, matched without regard
            // to case. A non-string parameter fails the cast, and an unknown name makes Enum.Parse
            // throw.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    {
                        // The page thread is created only when tPage is still null; later opens
                        // only set mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // EQ mode is selected and newTaskID is incremented before IsEnabled
                        // becomes true.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                        newTaskID += 1;
                        IsEnabled = true;
                        break;
                    }
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Starts rundll32 to run Control_RunDLL from shell32 on mmsys.cpl in
                            // the system directory, with the tab index given after the two commas.
                            // The path is wrapped in quotes so that spaces in the system directory
                            // do not split the argument.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("rundll32.exe", "shell32.dll,Control_RunDLL \"" + $"{Environment.SystemDirectory}" + @"\mmsys.cpl" + "\",,1"));//1时为录音设备
                        }
                        catch
                        {
                            // Any exception from starting the process is caught and shown in a
                            // message box, so it does not propagate out of the command.
                            System.Windows.MessageBox.Show("声卡设备打开失败");
                        }
                        break;
                    }
                case MB_EqPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        break;
                    }
                // Restores the default speeds and spectrum gains; see EQ_EXT_RESET for what is
                // left unchanged.
                case MB_EqPageCmd.EQ_EXT_RESET: { EQ_EXT_RESET(); break; }
                default: break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no slot is written and the write index does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//Report ID(恒为0x08)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//report_data_length - 1(恒为0x05)
                // Byte 2 carries the current mixButtom.mode rather than a constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;//mix_button_mode
                // The bytes are filled out of index order, and only the final layout matters
                // because writeAddr moves only after every byte is written. The layout is: 2 mode,
                // 3–4 stream speed, 5–6 spec speed, 7 eq mode, 8 button mode, 9 main gain, and
                // 10–15 the six spec gains.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.EqMode;//eq_mode
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.EqButtomMode; ;//eq_button_mode
                // A StreamSpeed of 12000 (0x2EE0) goes out as 0xE0, then 0x2E.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.StreamSpeed;//eq_stream_speed(低位在前，故只发送低8位)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed >> 8);//eq_stream_speed(高位在后)
                // A SpecSpeed of 1500 (0x05DC) goes out as 0xDC, then 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)this.SpecSpeed;//eq_spec_style(低位在前，故只发送低8位)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.SpecSpeed >> 8);//eq_spec_style(高位在后)
                // The sbyte-to-byte cast keeps the bit pattern: -11 becomes 0xF5 (245), while
                // non-negative gains pass through unchanged.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)this.MainGain;//main_gain
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)this.SpecGain1;//spec_gain_1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;//spec_gain_2
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;//spec_gain_3
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;//spec_gain_4
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;//spec_gain_5
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;//spec_gain_6
                // The slot index advances once per report and wraps at 512, so after 511 the next
                // write goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// The defaults are restored only when a device is selected; with conn_index at -1, nothing
        /// changes at all. EqMode, EqButtomMode and MainGain are never touched by this reset.
        /// </summary>
        private void EQ_EXT_RESET()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The record fields are written directly instead of through the properties, so the
                // per-property change checks and entry copying do not run; both the record and the
                // entry are set explicitly below.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -11;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                // Entry gains are copied from the record that was just reset, so spec_gain[0]
                // receives -11 and the other five receive 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                // A single newTaskID increment covers the whole reset. The property notifications
                // that follow let bound controls reread the new values, because the direct field
                // writes above raise none on their own.
                newTaskID += 1;
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }
        }

        private string _test;

        public string TTTT
        {
            get { return _test; }
            set
            {
                _test = value;
                OnPropertyChanged("TTTT");
            }
        }
    }
}
