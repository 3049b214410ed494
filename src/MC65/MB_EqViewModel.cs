/*
 * Backs the EQ page: each property reads and writes shared state on NavigationViewModel.Instance
 * (mixButtom.eq for mode, key animation, stream speed and segment style; eqGainData for the gains)
 * and, when a connection is selected, mirrors the value onto that fastConnList entry. Gains are
 * kept in two rows, and spec_speed picks which row every gain property uses, so changing SpecSpeed
 * re-pushes the whole selected row to the connection. Page commands open and close the page,
 * launch the system sound settings, pick the segment style or reset the extended EQ values.
 * PageThread_Proc packs the current values into the next row of the connection's HID send buffer.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace RenraDex.Keyboard.MC65
{
    public class MB_EqViewModel : Helpers.ViewModelBase
    {
        private static MB_EqViewModel _instance = null;
        /// <summary>
        /// Created lazily on first read; assigning null makes the next read build a fresh instance.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_EqViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// EQ 模式 (0-4)
        /// </summary>
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                // Only a real change is stored and counted; when connected, the connection's
                // spec_count becomes 14 for mode 2 and 6 for any other mode such as 0, 1, 3 or 4.
                // With no connection spec_count is left as it was.
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
                    if(NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == 2)
                            NavigationViewModel.Instance.fastConnList
                                [NavigationViewModel.Instance.conn_index].spec_count = 14;
                        else
                            NavigationViewModel.Instance.fastConnList
                                [NavigationViewModel.Instance.conn_index].spec_count = 6;
                    }
                }
            }
        }

        /// <summary>
        /// EQ 按键动画模式 (0-4)
        /// </summary>
        public byte EqButtomMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            }
            set
            {
                // Same change-only pattern as EqMode, but there is no connection-side field to
                // update.
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }


        /// <summary>
        /// 流模式 速度 (250~800ms)
        /// </summary>
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                // The shared value and the connection copy are checked separately: setting the
                // same speed again still copies it into eq_stream_speed if the two differ, without
                // bumping newTaskID. No range check is made here.
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                }
            }
        }

        /// <summary>
        /// EQ 段位模式 (1-相同段位，2-不相同段位)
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
                    // Stored before the self-assignments below so their getters already read the
                    // row for the new style; each one writes that value back unchanged, which adds
                    // no newTaskID bump but copies it into the connection's main_gain or
                    // spec_gain, e.g. going from 1 to 2 pushes gain[1,0] into spec_gain[0].
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;

                    // 触发 事件
                    MainGain = MainGain;
                    SpecGain1 = SpecGain1;
                    SpecGain2 = SpecGain2;
                    SpecGain3 = SpecGain3;
                    SpecGain4 = SpecGain4;
                    SpecGain5 = SpecGain5;
                    SpecGain6 = SpecGain6;
                    // The bindings are told explicitly because the gain setters raise no change
                    // notification themselves.
                    OnPropertyChanged("MainGain");
                    OnPropertyChanged("SpecGain1");
                    OnPropertyChanged("SpecGain2");
                    OnPropertyChanged("SpecGain3");
                    OnPropertyChanged("SpecGain4");
                    OnPropertyChanged("SpecGain5");
                    OnPropertyChanged("SpecGain6");

                    // One increment for the style change itself; the self-assignments above add
                    // none, since nothing in the row changed.
                    newTaskID++;
                }
                // As with StreamSpeed, the connection's eq_spec_style is synced even when the
                // shared value was already equal.
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                }
            }
        }

        /// <summary>
        /// EQ 主增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                // spec_speed 1 selects index 0; any other value, including 0 or 2, selects index
                // 1.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.main_gain[0];
                return NavigationViewModel.Instance.eqGainData.main_gain[1];
            }
            set
            {
                // Writes only into the entry chosen by spec_speed, so the other style's main gain
                // keeps its value while the connection's single main_gain takes the value just
                // set.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.main_gain[0] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.main_gain[1] = value;
                        newTaskID++;
                    }
                }
                // Runs whether or not the shared entry changed, so the connection's value ends
                // equal to the one just assigned.
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].main_gain != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].main_gain = value;
                }
            }
        }
        /// <summary>
        /// EQ 段位增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte SpecGain1
        {
            get
            {
                // This band lives in column 0 of gain: row 0 when spec_speed is 1, row 1
                // otherwise; the connection keeps only the active value, in spec_gain[0].
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 0];
                return NavigationViewModel.Instance.eqGainData.gain[1, 0];
            }
            set
            {
                // A write counts as a change only against the selected row, but spec_gain[0] is
                // updated whenever it differs, so it follows whichever style is active.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 0] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 0] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                }
            }
        }
        /// <summary>
        /// EQ 段位增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte SpecGain2
        {
            get
            {
                // Band 2 maps to column 1 of gain and to spec_gain[1], with the same row choice as
                // SpecGain1.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 1];
                return NavigationViewModel.Instance.eqGainData.gain[1, 1];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 1] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 1] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                }
            }
        }
        /// <summary>
        /// EQ 段位增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte SpecGain3
        {
            get
            {
                // Band 3 uses column 2 of gain and spec_gain[2]; row 0 is used only when
                // spec_speed is 1.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 2];
                return NavigationViewModel.Instance.eqGainData.gain[1, 2];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 2] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 2] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 2] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 2] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                }
            }
        }
        /// <summary>
        /// EQ 段位增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte SpecGain4
        {
            get
            {
                // Band 4 uses column 3 of gain and spec_gain[3], following the same row rule.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 3];
                return NavigationViewModel.Instance.eqGainData.gain[1, 3];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 3] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 3] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 3] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 3] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                }
            }
        }
        /// <summary>
        /// EQ 段位增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte SpecGain5
        {
            get
            {
                // Band 5 uses column 4 of gain and spec_gain[4], following the same row rule.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 4];
                return NavigationViewModel.Instance.eqGainData.gain[1, 4];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 4] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 4] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 4] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 4] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                }
            }
        }
        /// <summary>
        /// EQ 段位增益 ( -100 ~ 100 )
        /// </summary>
        public sbyte SpecGain6
        {
            get
            {
                // Band 6 uses column 5, the last column read here, and spec_gain[5].
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 5];
                return NavigationViewModel.Instance.eqGainData.gain[1, 5];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 5] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 5] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 5] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 5] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1
                   && NavigationViewModel.Instance.fastConnList[
                       NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                {
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }

        /// <summary>
        /// Returns and stores the inverse of MixEQ._is_device_manual.
        /// </summary>
        public bool IsSoundDeviceAuto
        {
            get
            {
                return !MixEQ.Instance._is_device_manual;
            }
            set
            {
                // Writes MixEQ state directly, with no change notification and no newTaskID bump.
                MixEQ.Instance._is_device_manual = !value;
            }
        }

        #region 继承 Command_Proc

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading runs through PageCmd like any other command, with OPEN as the string.
            PageCmd.Execute(MB_EqPageCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Only mre is reset on unload; IsEnabled and MB_Mode keep the values OPEN gave them.
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of the command string; an unknown name or a non-string
            // parameter throws before the switch is reached.
            MB_EqPageCmd eqPageCmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (eqPageCmd)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        // The page thread is created on the first OPEN only; MB_Mode is then set
                        // to 0x01 and the change counted before IsEnabled is raised.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode= 0x01;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Opens the Windows Sound control panel through control.exe with
                            // mmsys.cpl at tab index 1; any exception from starting the process is
                            // caught and reported in a message box instead.
                            Process.Start(new ProcessStartInfo("C:\\Windows\\System32\\control.exe", "mmsys.cpl,,1"));
                        }
                        catch
                        {
                            MessageBox.Show("未能调起系统 音频设备 执行该指令！");
                        }
                        break;
                    }
                case MB_EqPageCmd.STYLE_DYANMIC:
                    {
                        // Going through SpecSpeed rather than the field re-syncs the gains and
                        // raises their notifications; choosing the style already active does
                        // nothing beyond the connection-side sync.
                        SpecSpeed = 1;
                        break;
                    }
                case MB_EqPageCmd.STYLE_SLOW:
                    {
                        SpecSpeed = 2;
                        break;
                    }
                case MB_EqPageCmd.CLOSE:
                    {
                        // Unlike UnloadedCmd_Execute, CLOSE leaves mre set and only clears
                        // IsEnabled.
                        IsEnabled = false;
                        break;
                    }
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        EqExtReset();
                        break;
                    }
            }
        }

        #endregion
        private void EqExtReset()
        {
            // Does nothing when no connection is selected, because the connection-side values are
            // written directly below.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Stream speed is written to the field, bypassing the StreamSpeed setter, so its
                // change is covered by the increment further down.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                // Through the properties, only the row selected by spec_speed is zeroed; the other
                // style's gains and MainGain keep their values.
                SpecGain1 = 0;
                SpecGain2 = 0;
                SpecGain3 = 0;
                SpecGain4 = 0;
                SpecGain5 = 0;
                SpecGain6 = 0;
                // The connection copies are then set to the reset values directly, matching what
                // the setters mirror.
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;
                // Incremented unconditionally, so a reset counts as a change even when every value
                // already held these numbers; the notifications refresh bindings for fields set
                // without their properties.
                newTaskID++;
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }
        }

        #region 继承 ViewModelBase._Thread

        public override void PageThread_Proc()
        {
            // With conn_index at -1 no row is built; otherwise the row at writeAddr gets fixed
            // bytes in columns 0 and 1, the shared mixButtom.mode in 2, speed and style in 4 to 7,
            // the two modes in 8 and 9, and the main and six band gains in 10 to 16.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = EqButtomMode;
                // 16-bit values go low byte first: StreamSpeed 500 (0x01F4) gives 0xF4 in column 4
                // and 0x01 in column 5, and SpecSpeed 2 gives 2 and 0 in columns 6 and 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[
                    NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(SpecSpeed >> 8);

                // In the default unchecked context each signed gain is sent as its bit pattern, so
                // -100 becomes 156 and 100 stays 100; the values come from the row selected by
                // spec_speed.
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[
                        NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[
                            NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)SpecGain6;

                // Same 512-row wraparound as the donut page, keeping writeAddr in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is the same.
        /// </summary>
        public string TTTT
        {
            get
            {
                return _TTTT;
            }
            set
            {
                _TTTT = value;
                base.OnPropertyChanged("TTTT");
            }
        }

        private string _TTTT;
    }
}
