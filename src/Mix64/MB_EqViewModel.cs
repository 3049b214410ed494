/*
 * Backs the EQ page. Each property reads and writes a field of
 * NavigationViewModel.Instance.mixButtom.eq and increments newTaskID when that field changes. For
 * most properties, the value is also copied into matching fields of the selected connection's
 * entry in fastConnList. OPEN runs PageThreadInit once, sets mre and switches MB_Mode to EQ;
 * unloading resets mre, while CLOSE only clears IsEnabled. PageThread_Proc packs the mode bytes,
 * two speeds and seven gains into one row of that connection's 512-row send ring. EQ_EXT_RESET
 * loads fixed default speeds and gains, then raises change notifications so bound controls reread
 * them.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Management;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_EqViewModel : ViewModelBase
    {
        static MB_EqViewModel _instance;

        /// <summary>
        /// Lazily created on the first read. Assigning null makes the next read build a new
        /// instance.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_EqViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Sent as byte 8 of the record. This and EqButtomMode live only in mixButtom.eq; unlike
        /// the speeds and gains, they are not copied to the connection entry.
        /// </summary>
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                // An equal value skips both the store and the newTaskID increment.
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;

                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Sent as byte 9, with the same equality check as EqMode.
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

                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Two copies are kept: mixButtom.eq.stream_speed feeds the packet (bytes 4 and 5), and
        /// eq_stream_speed sits on the selected connection.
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

                    newTaskID++;
                }

                // The connection copy is updated outside the change check, so it follows every
                // assignment, even when the model already held the value. While conn_index is -1,
                // only the model changes.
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
        /// Sent in bytes 6 and 7. On the connection it is copied into the field named
        /// eq_spec_style.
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

                    newTaskID++;
                }
                // Same copying rule as StreamSpeed: any assignment reaches eq_spec_style while a
                // connection is selected.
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
        /// Signed gain sent as byte 10 and copied to main_gain on the connection.
        /// EQ_ParmLoadSpeedRgbSimple leaves it as it is.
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
                // The copy is written whether or not the model value changed.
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
        /// SpecGain1 to SpecGain6 map to spec_gain[0] to spec_gain[5] on the connection and to
        /// packet bytes 11 to 16, each step one index higher.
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
        /// Maps to spec_gain[1] and packet byte 12.
        /// </summary>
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
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Maps to spec_gain[2] and packet byte 13.
        /// </summary>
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
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Maps to spec_gain[3] and packet byte 14.
        /// </summary>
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
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Maps to spec_gain[4] and packet byte 15.
        /// </summary>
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
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Maps to spec_gain[5] and packet byte 16.
        /// </summary>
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
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }
  
        public override void LoadedCmd_Execute(object parameter)
        {
            // Routed through PageCmd so that loading takes the same OPEN path as a command from
            // the view.
            PageCmd.Execute(MB_EqPageCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Only mre is reset here; IsEnabled keeps its value until CLOSE.
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. An unknown name throws, and a non-string parameter fails the
            // cast first.
            MB_EqPageCmd IDStr = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (IDStr)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is null, so later opens just set
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit((int)FPSType.MB);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.EQ;
                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Starts the Sound control panel applet on its Recording tab, which is
                            // index 1 counted from 0.
                            ProcessStartInfo processStartInfo = new ProcessStartInfo("Control.exe", "mmsys.cpl,,1");
                            Process.Start(processStartInfo);
                        }
                        catch
                        {
                            // The bare catch sends every failure to start the process, whatever
                            // its exception type, to this message, which says the control panel is
                            // not installed.
                            MessageBox.Show("当前系统没有安装控制面板");
                        }
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    {
                        // mre stays set here; only the unload handler resets it.
                        IsEnabled = false;
                    }
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        // Reloads the default speeds and gains. It does nothing while no
                        // connection is selected.
                        EQ_ParmLoadSpeedRgbSimple();
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued without a selected connection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;   //长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;   //类型
                // The mode byte comes from mixButtom.mode, whereas the association and breath
                // pages write a fixed MB_MODE_CMD value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;     //状态模式

                // Bytes are written out of index order. The layout is 8 EqMode, 9 EqButtomMode,
                // 4-5 StreamSpeed, 6-7 SpecSpeed, 10 MainGain and 11-16 the six gains.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqMode;     //效果曲线样式

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = EqButtomMode;     //独立按键高亮效果样式

                // Little-endian split: the default 12000 goes out as 224 then 46, since 46 × 256 +
                // 224 = 12000.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;     //局部效果速度低8Bit
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);     //局部效果速度高8Bit

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)SpecSpeed;     //全局效果速度低8Bit
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(SpecSpeed >> 8);     //全局效果速度高8Bit

                // The sbyte-to-byte casts keep the bit pattern, so a gain of -10 is sent as 246
                // (256 - 10), and -1 as 255.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)MainGain;     //全局效果背光亮度

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain1;     //全局效果第一阶背光亮度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain2;     //全局效果第二阶背光亮度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain3;     //全局效果第三阶背光亮度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain4;     //全局效果第四阶背光亮度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain5;     //全局效果第五阶背光亮度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)SpecGain6;     //全局效果第六阶背光亮度

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Advances to the next of 512 rows, wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Writes the fields directly instead of going through the setters, so newTaskID rises once
        /// for the whole reset rather than once per value. MainGain, EqMode and EqButtomMode are
        /// not touched.
        /// </summary>
        private void EQ_ParmLoadSpeedRgbSimple()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The defaults are stream speed 12000, spec speed 1500, first gain -10 and the
                // other five gains 0.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;
                

                // The connection copies are set by hand because the setters that normally keep
                // them in step are bypassed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                // These read back the model fields just assigned, so the connection ends up with
                // -10, 0, 0, 0, 0, 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                newTaskID++;

                // The fields were changed behind the properties, so bound controls would keep the
                // old values without these notifications. MainGain is not raised because the reset
                // leaves it alone.
                NotifyPropertyChanged("StreamSpeed");
                NotifyPropertyChanged("SpecSpeed");
                NotifyPropertyChanged("SpecGain1");
                NotifyPropertyChanged("SpecGain2");
                NotifyPropertyChanged("SpecGain3");
                NotifyPropertyChanged("SpecGain4");
                NotifyPropertyChanged("SpecGain5");
                NotifyPropertyChanged("SpecGain6");
            }
        }

        string _testValue;

        /// <summary>
        /// Stores a string in _testValue and raises a change notification under "TTTT" on every
        /// assignment, including one with an equal value.
        /// </summary>
        public string TTTT
        {
            get { return _testValue; }
            set
            {
                _testValue = value;
                NotifyPropertyChanged("TTTT");
            }
        }
    }
}
