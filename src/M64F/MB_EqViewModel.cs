/*
 * Binds the EQ lighting settings to the page: mode, bottom mode, stream speed, spectrum speed, one
 * main gain and six band gains, all kept on NavigationViewModel.Instance. Several of these are
 * mirrored into the active fastConnList entry whenever conn_index is not -1. SpecSpeed also picks
 * which of two gain rows the gain properties use: row 0 when it is 1, row 1 otherwise. Changing
 * SpecSpeed re-runs every gain setter and raises change notifications so the sliders show the
 * other row. Page commands start or pause the page thread, launch "control", switch the style or
 * reset the gains. While the page is open, PageThread_Proc packs everything into one row of the
 * connection's 512-row HID send ring.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.M64F
{
    public class MB_EqViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Raises a property-changed notification for the given name. It is used where values
        /// change behind a property's back, because none of the setters here notify on their own.
        /// </summary>
        public void SM(string name) => OnPropertyChanged(name);
        private static MB_EqViewModel instance;
        /// <summary>
        /// Creates the shared instance lazily on first read. After the setter stores null, the next
        /// read builds a fresh one.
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
            set { instance = value; }
        }
        #region EQ灯光效果模式属性
        /// <summary>
        /// On a real change, bumps newTaskID and, if connected, sets the connection's spec_count:
        /// 14 for mode 0x02 and 6 for any other mode. While disconnected only the mode is stored,
        /// so spec_count stays as it was.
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
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == 0x02)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 14;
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
        /// Bumps newTaskID only when the stored bottom mode actually changes.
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
        /// newTaskID moves only on a real change. The connection's eq_stream_speed is compared and
        /// updated on every set while connected, so it also catches up when mixButtom already held
        /// the value.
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
        /// The stored value is the row selector that every gain property consults. It is mirrored
        /// into the connection's eq_spec_style whenever connected, even if spec_speed was
        /// unchanged.
        /// </summary>
        public UInt16 SpecSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_speed; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    //强制让六个特效滑块都走一下读写的过程
                    MainGain = MainGain;
                    SpecGain1 = SpecGain1;
                    SpecGain2 = SpecGain2;
                    SpecGain3 = SpecGain3;
                    SpecGain4 = SpecGain4;
                    SpecGain5 = SpecGain5;
                    SpecGain6 = SpecGain6;
                    // Notifies bound controls under seven looked-up names so they re-read values
                    // from the newly selected row.
                    SM(ObfuscatorRuntime.HiddenStrings.Get(109848));
                    SM(ObfuscatorRuntime.HiddenStrings.Get(20634));
                    SM(ObfuscatorRuntime.HiddenStrings.Get(20656));
                    SM(ObfuscatorRuntime.HiddenStrings.Get(20678));
                    SM(ObfuscatorRuntime.HiddenStrings.Get(20700));
                    SM(ObfuscatorRuntime.HiddenStrings.Get(20722));
                    SM(ObfuscatorRuntime.HiddenStrings.Get(20744));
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
        /// spec_speed equal to 1 selects main_gain[0]; any other value, including 0 or 2, selects
        /// main_gain[1]. For example, with spec_speed 2 and value -4, only main_gain[1] changes.
        /// </summary>
        public SByte MainGain
        {
            get
            {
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
                // While connected, the connection keeps one main_gain regardless of row, so it
                // always reflects the last row written or re-synced.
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
        /// Band 1 lives in column 0 of the gain table, with the row chosen by spec_speed as for
        /// MainGain. newTaskID moves only when that cell changes, and the connection's spec_gain[0]
        /// follows the value while connected.
        /// </summary>
        public SByte SpecGain1
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 0];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 0];
                }
            }
            set
            {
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
        /// Same scheme as SpecGain1, using column 1 of the gain table and spec_gain[1] on the
        /// connection.
        /// </summary>
        public SByte SpecGain2
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 1];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 1];
                }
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
        /// Same scheme as SpecGain1, using column 2 of the gain table and spec_gain[2] on the
        /// connection.
        /// </summary>
        public SByte SpecGain3
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 2];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 2];
                }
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
        /// Same scheme as SpecGain1, using column 3 of the gain table and spec_gain[3] on the
        /// connection.
        /// </summary>
        public SByte SpecGain4
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 3];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 3];
                }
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
        /// Same scheme as SpecGain1, using column 4 of the gain table and spec_gain[4] on the
        /// connection.
        /// </summary>
        public SByte SpecGain5
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 4];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 4];
                }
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
        /// Same scheme as SpecGain1, using column 5 of the gain table and spec_gain[5] on the
        /// connection.
        /// </summary>
        public SByte SpecGain6
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 5];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 5];
                }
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
        /// The inverse of MixEQ.Instance._is_device_manual: true means not manual. Setting it
        /// neither bumps newTaskID nor raises a notification.
        /// </summary>
        public bool IsSoundDeviceAuto
        {
            get { return !MixEQ.Instance._is_device_manual; }
            set
            {
                MixEQ.Instance._is_device_manual = !value;
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Only resets mre; IsEnabled keeps its value. The CLOSE command instead clears IsEnabled
        /// and leaves mre set.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast, and an unknown name
            // makes Enum.Parse throw before the switch is reached.
            MB_EqPageCmd cmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_EqPageCmd.OPEN:
                    // The thread is created only on the first open; later opens just set mre
                    // again.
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
                        // Starts the "control" program with a looked-up argument. If Process.Start
                        // throws, the message box reports in Chinese that the system Sound page
                        // could not be opened.
                        System.Diagnostics.ProcessStartInfo MotherboardDriverUrl = new System.Diagnostics.ProcessStartInfo("control", ObfuscatorRuntime.HiddenStrings.Get(20510));
                        System.Diagnostics.Process.Start(MotherboardDriverUrl);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("进入系统<声音>菜单页面失败");
                    }
                    break;
                // Going through the SpecSpeed setter, not assigning the field, is what re-syncs
                // the gains and notifies the sliders. DYANMIC selects row 0 and SLOW (value 2)
                // selects row 1.
                case MB_EqPageCmd.STYLE_DYANMIC:
                    SpecSpeed = 1;
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    SpecSpeed = 2;
                    break;
                // Only disables the page; mre stays set.
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    _OnEQ_EXT_Reset();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 输出模式页面的IO处理线程
        /// </summary>
        public override void PageThread_Proc()
        {
            // Does nothing while conn_index is -1. Otherwise byte 2 carries mixButtom.mode, unlike
            // the donut page's fixed value. Bytes 4–5 and 6–7 hold stream and spectrum speed, low
            // byte first. Bytes 8–9 hold the two modes, and 10–16 hold the main gain and band
            // gains of the currently selected row.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = EqButtomMode;
                // Little-endian split: a stream speed of 500 gives 0xF4 here and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(SpecSpeed >> 8);
                // Signed gains are stored in two's complement, so -3 is written as 253 and 5 as 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)SpecGain6;
                // Advances to the next ring row and wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Runs only while connected. It resets stream speed to 500 and zeroes the six band gains
        /// of the currently selected row only. The other row and MainGain are left as they were.
        /// </summary>
        private void _OnEQ_EXT_Reset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Written straight to the field, bypassing the StreamSpeed setter, so the
                // connection's eq_stream_speed has to be set separately below, and newTaskID is
                // bumped once at the end.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                // These go through the setters, which also bump newTaskID for each band that was
                // non-zero.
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
                newTaskID++;
                // Notifies bound controls under seven looked-up names so the reset values appear,
                // since the direct field write and the setters raise no notifications themselves.
                SM(ObfuscatorRuntime.HiddenStrings.Get(20586));
                SM(ObfuscatorRuntime.HiddenStrings.Get(20634));
                SM(ObfuscatorRuntime.HiddenStrings.Get(20656));
                SM(ObfuscatorRuntime.HiddenStrings.Get(20678));
                SM(ObfuscatorRuntime.HiddenStrings.Get(20700));
                SM(ObfuscatorRuntime.HiddenStrings.Get(20722));
                SM(ObfuscatorRuntime.HiddenStrings.Get(20744));
            }
        }

        #region XX
        private string testValue;

        /// <summary>
        /// Stores the string and raises a change notification under a looked-up name. It is not
        /// tied to any device state.
        /// </summary>
        public string TTTT
        {
            get { return testValue; }
            set
            {
                testValue = value;
                SM(ObfuscatorRuntime.HiddenStrings.Get(20766));
            }
        }
        #endregion
    }
}
