/*
 * Exposes the EQ lighting settings for the page and packs them into device reports. Mode, bottom
 * mode, stream speed and style read and write NavigationViewModel.Instance.mixButtom.eq. The main
 * gain and six band gains live in eqGainData, in one of two rows picked by the style value
 * spec_speed. While a device is connected, several setters also copy their value into that
 * device's fastConnList entry, and real changes bump newTaskID. PageCmd opens the page, switches
 * style, opens the system sound settings or resets the extended settings. PageThread_Proc writes
 * the current values as one row of the send buffer.
 */
using Helpers;
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance. Assigning null makes the next read build a fresh one.
        /// </summary>
        private static MB_EqViewModel _instance = null;
        private string _tttt;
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
                    if(NavigationViewModel.Instance.conn_index != -1)
                    {
                        // Only while a device is connected: mode 2 sets the entry's spec_count to
                        // 18, and any other mode value, including 0 and 1, sets 6.
                        if (value == 2)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 18;//EQ_MODE的情况下一共有18条灯光信息
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;//非EQ_MODE的情况下，下方特效区个数固定
                        }
                    }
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
                if(NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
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
                // This check sits outside the change test. Assigning the same speed still
                // refreshes the connected entry's eq_stream_speed.
                if(NavigationViewModel.Instance.conn_index != -1)//若链接处于状态则替换fastConnList[]中的数据
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        /// <summary>
        /// The style value is 1 for STYLE_DYANMIC and 2 for STYLE_SLOW. It also picks which row of
        /// eqGainData the gain properties read and write.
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
                    // These self-assignments run after the style has changed. The getters now read
                    // the newly picked row, and the setters copy it into the entry's main_gain and
                    // spec_gain, because their copy step runs even when the stored value is
                    // unchanged. For example, switching from 1 to 2 pushes main_gain[1] and
                    // gain[1, 0..5] to the device entry.
                    MainGain = MainGain;
                    SpecGain1 = SpecGain1;
                    SpecGain2 = SpecGain2;
                    SpecGain3 = SpecGain3;
                    SpecGain4 = SpecGain4;
                    SpecGain5 = SpecGain5;
                    SpecGain6 = SpecGain6;
                    // Tells bindings that the six band sliders now show the other row's values.
                    OnPropertyChanged("SpecGain" + 1);
                    OnPropertyChanged("SpecGain" + 2);
                    OnPropertyChanged("SpecGain" + 3);
                    OnPropertyChanged("SpecGain" + 4);
                    OnPropertyChanged("SpecGain" + 5);
                    OnPropertyChanged("SpecGain" + 6);
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)//若链接处于状态则替换fastConnList[]中的数据
                {
                    // The style is copied into the entry's eq_spec_style field, even when the
                    // stored style did not change.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        public sbyte MainGain 
        {
            get 
            {
                // Row 0 belongs to style 1. Any other style value, not just 2, uses row 1.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.main_gain[0];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.main_gain[1];
                }
            }
            set 
            {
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
                // The entry keeps a single main_gain, not one per row. It takes whatever value was
                // assigned last, from the row in use at that time.
                if (NavigationViewModel.Instance.conn_index != -1)//若链接处于状态则替换fastConnList[]中的数据
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        /// <summary>
        /// The six bands map to column indexes 0 to 5 of the picked gain row and of the entry's
        /// spec_gain.
        /// </summary>
        public sbyte SpecGain1 
        {
            get => _SpecGain(0);
            set => _SpecGain(0, value);
        }
        public sbyte SpecGain2
        {
            get => _SpecGain(1);
            set => _SpecGain(1, value);
        }
        public sbyte SpecGain3
        {
            get => _SpecGain(2);
            set => _SpecGain(2, value);
        }
        public sbyte SpecGain4
        {
            get => _SpecGain(3);
            set => _SpecGain(3, value);
        }
        public sbyte SpecGain5
        {
            get => _SpecGain(4);
            set => _SpecGain(4, value);
        }
        public sbyte SpecGain6
        {
            get => _SpecGain(5);
            set => _SpecGain(5, value);
        }

        /// <summary>
        /// Reads column index of row 0 when spec_speed is 1, and of row 1 otherwise. The SpecGain
        /// properties pass only 0 to 5.
        /// </summary>
        private sbyte _SpecGain(int index)
        {
            if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
            {
                return NavigationViewModel.Instance.eqGainData.gain[0, index];
            }
            else
            {
                return NavigationViewModel.Instance.eqGainData.gain[1, index];
            }
        }

        /// <summary>
        /// Picks the row the same way as the getter and bumps newTaskID only on a real change. It
        /// then copies the value into spec_gain[index] whenever a device is connected.
        /// </summary>
        private void _SpecGain(int index, sbyte value)
        {
            if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
            {
                if (NavigationViewModel.Instance.eqGainData.gain[0, index] != value)
                {
                    NavigationViewModel.Instance.eqGainData.gain[0, index] = value;
                    newTaskID++;
                }
            }
            else
            {
                if (NavigationViewModel.Instance.eqGainData.gain[1, index] != value)
                {
                    NavigationViewModel.Instance.eqGainData.gain[1, index] = value;
                    newTaskID++;
                }
            }
            if (NavigationViewModel.Instance.conn_index != -1)//若链接处于状态则替换fastConnList[]中的数据
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[index] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[index] = value;
                }
            }
        }

        /// <summary>
        /// The name and the field it wraps read opposite ways, so the value is inverted both
        /// ways.
        /// </summary>
        public bool IsSoundDeviceAuto 
        {
            get
            {
                return !MixEQ.Instance._is_device_manual;
            }
            set
            {
                MixEQ.Instance._is_device_manual = !value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Unloading resets mre but, unlike CLOSE, leaves IsEnabled as it was.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A non-string parameter becomes null, and null or an unknown
            // name throws, so every command string must match an MB_EqPageCmd name.
            MB_EqPageCmd cmdValue2 = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), parameter as string, true);
            switch (cmdValue2)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // The page thread is created only while tPage is null. Later OPENs
                            // reuse it and only call mre.Set.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Runs the Control Panel Sound applet at tab index 1, the Recording tab,
                        // so the user can choose the input device.
                        Process.Start(new ProcessStartInfo("control", "mmsys.cpl,,1"));
                    }
                    catch
                    {
                        // Any exception from starting the process is caught and shown to the user
                        // as a message instead of propagating.
                        MessageBox.Show(StringRes.ToGetSettingApp);
                    }
                    break;
                case MB_EqPageCmd.STYLE_DYANMIC:
                    {
                        // Goes through the SpecSpeed setter, so the gain rows switch and the
                        // connected entry is refreshed.
                        SpecSpeed = 1;
                    }
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    {
                        SpecSpeed = 2;
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    {
                        // CLOSE only disables editing here; mre is left as it was.
                        IsEnabled = false;
                    }
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        EqExtReset();
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills one row of the connected device's send buffer, the row at
                // writeAddr. Slot 2 carries mixButtom.mode rather than a fixed effect byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//vendor传输数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//写入效果
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // EqMode and EqButtomMode are already bytes, so these masks leave them unchanged.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(EqMode & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(EqButtomMode & 0xff);
                // 16-bit values go out low byte first: a stream speed of 500 (0x01F4) gives 0xF4
                // in slot 4 and 0x01 in slot 5. The style in slots 6 and 7 uses the same order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed & 0xff);//设置速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed & 0xff00) >> 8);//设置速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed & 0xff);//动态
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)((SpecSpeed & 0xff00) >> 8);//动态/慢速
                // Signed gains are sent as two's-complement bytes: -3 widens to int -3, and & 0xff
                // turns it into 0xFD (253).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(MainGain & 0xff);//总音量
                // Bands 1 to 6 fill slots 11 to 16, each read from the row picked by the current
                // style.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(SpecGain1 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(SpecGain2 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(SpecGain3 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(SpecGain4 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(SpecGain5 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(SpecGain6 & 0xff);
                // writeAddr wraps at 512, so the buffer is used as a ring of 512 rows: after row
                // 511 comes row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Sets the stream speed to 500 and the six band gains to 0, but only while a device is
        /// connected. The main gain and the other style's row are left untouched.
        /// </summary>
        private void EqExtReset() 
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Written to the field directly instead of through the StreamSpeed setter, so the
                // entry and the binding are updated by hand below.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                // These setters zero only the row of the current style. The other style's band
                // gains keep their values.
                SpecGain1 = 0;
                SpecGain2 = 0;
                SpecGain3 = 0;
                SpecGain4 = 0;
                SpecGain5 = 0;
                SpecGain6 = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;
                // Bumped once for the whole reset. The band setters may already have bumped it for
                // any gains that were not 0.
                newTaskID++;
                // StreamSpeed needs its own notification because its setter was not used.
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecGain" + 1);
                OnPropertyChanged("SpecGain" + 2);
                OnPropertyChanged("SpecGain" + 3);
                OnPropertyChanged("SpecGain" + 4);
                OnPropertyChanged("SpecGain" + 5);
                OnPropertyChanged("SpecGain" + 6);
            }
        }
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public string TTTT
        {
            get => _tttt;
            set
            {
                _tttt = value;
                OnPropertyChanged("TTTT");
            }
        }
    }
}
