/*
 * Binds the mix button's equalizer settings to the UI and streams them to the connected device.
 * Most properties wrap fields of NavigationViewModel.Instance, namely mixButtom.eq and eqGainData.
 * When a connection is active, they also mirror the same value onto that connection's entry in
 * fastConnList, and changes to the stored values bump newTaskID. The gains live in two banks, and
 * SpecSpeed decides which bank MainGain and SpecGain1 to SpecGain6 read and write. PageCmd_Execute
 * handles the page commands: opening the page thread, switching the style and resetting gains.
 * PageThread_Proc packs the current values into one row of the send buffer per call.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Diagnostics;

namespace RenraDex.Keyboard.LT67
{
    public class MB_EqViewModel : ViewModelBase
    {
        static MB_EqViewModel _instance = null;

        /// <summary>
        /// Created on first read. The setter can replace the instance; after it is set to null, the
        /// next read builds a new one.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_EqViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Picking MONO sets the active connection's spec_count to 14, and every other mode sets it
        /// to 6; with no connection, only the stored mode changes. Setting the mode it already has
        /// does nothing, so it does not refresh spec_count.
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

                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == (byte)NavigationViewModel.EQ_MODE.MONO)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 14;
                        else
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                    }
                }
            }
        }

        /// <summary>
        /// Plain wrapper over mixButtom.eq.buttomMode; newTaskID moves only on a real change.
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
        /// The stored value and newTaskID change only when the value differs. The connection's
        /// eq_stream_speed, however, is synced on every set, so setting the current value still
        /// brings a stale connection copy into line.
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

                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
            }
        }

        /// <summary>
        /// Selects the gain bank: DYNAMIC picks index 0 in the gain getters and setters, and any
        /// other value picks index 1. Like StreamSpeed, the connection copy of the style is synced
        /// on every set.
        /// </summary>
        public UInt16 SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)  // Dynamic or Slow
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;

                    // Each self-assignment reads from the newly selected bank and writes the value
                    // back. The bank value is unchanged, so no extra bump occurs, but the setter
                    // copies it onto the active connection's main_gain or spec_gain, so the
                    // connection follows the bank switch. These lines must run after spec_speed is
                    // stored, or they would copy the old bank.
                    this.MainGain = this.MainGain;

                    this.SpecGain1 = this.SpecGain1;
                    this.SpecGain2 = this.SpecGain2;
                    this.SpecGain3 = this.SpecGain3;
                    this.SpecGain4 = this.SpecGain4;
                    this.SpecGain5 = this.SpecGain5;
                    this.SpecGain6 = this.SpecGain6;

                    // The getters now return the other bank's values, so the UI is told to re-read
                    // all seven gains.
                    OnPropertyChanged("MainGain");
                    OnPropertyChanged("SpecGain1");
                    OnPropertyChanged("SpecGain2");
                    OnPropertyChanged("SpecGain3");
                    OnPropertyChanged("SpecGain4");
                    OnPropertyChanged("SpecGain5");
                    OnPropertyChanged("SpecGain6");

                    newTaskID++;
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
            }
        }

        /// <summary>
        /// The bank is chosen from spec_speed on every access: DYNAMIC uses main_gain[0] and
        /// anything else uses main_gain[1]. For example, with SLOW set, writing 4 changes only
        /// main_gain[1]. newTaskID moves only when the bank value changed, while the connection
        /// copy is updated whenever it differs from the incoming value.
        /// </summary>
        public SByte MainGain
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.main_gain[0];
                return NavigationViewModel.Instance.eqGainData.main_gain[1];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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

                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
            }
        }

        /// <summary>
        /// Same bank rule as MainGain, applied to column 0 of gain and to spec_gain[0] of the
        /// connection.
        /// </summary>
        public SByte SpecGain1
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 0];
                return NavigationViewModel.Instance.eqGainData.gain[1, 0];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
            }
        }

        /// <summary>
        /// Column 1 of the selected bank, mirrored to spec_gain[1] of the connection.
        /// </summary>
        public SByte SpecGain2
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 1];
                return NavigationViewModel.Instance.eqGainData.gain[1, 1];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
            }
        }

        /// <summary>
        /// Column 2 of the selected bank, mirrored to spec_gain[2].
        /// </summary>
        public SByte SpecGain3
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 2];
                return NavigationViewModel.Instance.eqGainData.gain[1, 2];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
            }
        }

        /// <summary>
        /// Column 3 of the selected bank, mirrored to spec_gain[3].
        /// </summary>
        public SByte SpecGain4
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 3];
                return NavigationViewModel.Instance.eqGainData.gain[1, 3];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
            }
        }

        /// <summary>
        /// Column 4 of the selected bank, mirrored to spec_gain[4].
        /// </summary>
        public SByte SpecGain5
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 4];
                return NavigationViewModel.Instance.eqGainData.gain[1, 4];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
            }
        }

        /// <summary>
        /// Column 5 of the selected bank, mirrored to spec_gain[5].
        /// </summary>
        public SByte SpecGain6
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
                    return NavigationViewModel.Instance.eqGainData.gain[0, 5];
                return NavigationViewModel.Instance.eqGainData.gain[1, 5];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC)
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
            }
        }
        
        /// <summary>
        /// The name and the field it wraps are opposite in meaning, so the value is inverted both
        /// ways.
        /// </summary>
        public bool IsSoundDeviceAuto
        {
            get { return !MixEQ.Instance._is_device_manual; }
            set { MixEQ.Instance._is_device_manual = !value; }
        }

        /// <summary>
        /// Loading uses the same OPEN path as an explicit command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Unloading only resets mre; IsEnabled keeps its value until CLOSE.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        /// <summary>
        /// The parameter must be a string naming an MB_EqPageCmd member, matched ignoring case. An
        /// unknown name throws from Enum.Parse, and a non-string parameter throws on the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_EqPageCmd _cmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);

            switch (_cmd)
            {
                case MB_EqPageCmd.OPEN:
                    // The page thread is created on the first open only; later opens reuse it.
                    if (tPage == null)
                        this.PageThreadInit(30);   // 30ms
                    mre.Set();
                    // Opening also switches MB_Mode to EQ and bumps newTaskID even though no
                    // setting changed.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                // Opens the Windows Sound control panel at the tab with index 1. Any exception
                // from starting the process is caught and reported in a message box instead of
                // propagating.
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        Process.Start(new ProcessStartInfo("control.exe", "mmsys.cpl,,1"));
                    }
                    catch
                    {
                        MessageBox.Show("没有免驱动声卡系统文件，请联系工作人员!");
                    }
                    break;

                // Both style commands go through the SpecSpeed setter, so the bank switch,
                // connection sync and notifications all happen. Choosing the style that is already
                // active only re-syncs the connection's style value.
                case MB_EqPageCmd.STYLE_DYANMIC:
                    SpecSpeed = (UInt16)NavigationViewModel.EQ_STYLE.DYNAMIC;
                    break;

                case MB_EqPageCmd.STYLE_SLOW:
                    SpecSpeed = (UInt16)NavigationViewModel.EQ_STYLE.SLOW;
                    break;

                // CLOSE only clears IsEnabled. It does not reset mre; UnloadedCmd_Execute does
                // that.
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;

                // Clears the stream speed and band gains; see ResetExt.
                case MB_EqPageCmd.EQ_EXT_RESET:
                    this.ResetExt();
                    break;
            }
        }

        /// <summary>
        /// Skipped while conn_index is -1. Otherwise it writes one row at writeAddr of the active
        /// connection's send buffer. The row holds fixed bytes 0 and 1, the current mix button mode
        /// in byte 2, stream speed in bytes 4-5 and spec speed in bytes 6-7 (low byte first),
        /// EqMode in 8, EqButtomMode in 9, MainGain in 10 and the six band gains in 11-16. Byte 3
        /// is not written.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    1] = 5;
                // Byte 2 carries mixButtom.mode as it currently stands, not a fixed EQ constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    8] = this.EqMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = this.EqButtomMode;

                // A stream speed of 500 (0x01F4) is sent as 0xF4 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = (byte)(StreamSpeed >> 8);

                // SpecSpeed holds the style value chosen by STYLE_DYANMIC or STYLE_SLOW and is
                // split the same way.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    6] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    7] = (byte)(SpecSpeed >> 8);

                // Gains come from whichever bank spec_speed selects at send time. Casting SByte to
                // byte keeps the two's-complement bits, so -3 goes out as 253.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    11] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    12] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    13] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    14] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    15] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    16] = (byte)SpecGain6;
                
                // Advances only after the row is full, wrapping at 512 so index 511 is followed by
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf
                    .writeAddr %= 512;
            }
        }

        /// <summary>
        /// Acts only while a connection is active. It sets the stream speed to 500 and the six band
        /// gains to 0, both in the stored settings and on the connection. Only the bank that
        /// spec_speed currently selects is cleared, and MainGain is left as is. For example, with
        /// SLOW active, gain[1, 0..5] become 0 while gain[0, *] keeps its values.
        /// </summary>
        private void ResetExt()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Written to the field directly, bypassing the StreamSpeed setter, so the
                // connection copy has to be set separately below.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                
                this.SpecGain1 = 0;
                this.SpecGain2 = 0;
                this.SpecGain3 = 0;
                this.SpecGain4 = 0;
                this.SpecGain5 = 0;
                this.SpecGain6 = 0;

                // The gain setters above already mirror each value to the connection; these lines
                // repeat that and also set the stream speed that the field write skipped.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;

                // One unconditional bump covers the case where nothing was bumped above: the gains
                // may already have been zero, and no setter ran for the stream speed.
                newTaskID++;

                // The stream speed changed behind its setter, so its binding has to be notified
                // explicitly.
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }
        }

        #region Debug for Show AudioVolume

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// equal.
        /// </summary>
        public string TTTT
        {
            get
            {
                return this.strTTTT;
            }
            set
            {
                this.strTTTT = value;

                this.OnPropertyChanged("TTTT");
            }
        }

        string strTTTT;

        /// <summary>
        /// Starts a new thread that runs MT.
        /// </summary>
        void InitT()
        {
            System.Threading.Thread _T = new Thread(new ThreadStart(MT));
            _T.Start();
        }

        /// <summary>
        /// Polls CommonMusic.Instance.TestValue roughly every millisecond without end and publishes
        /// each value through TTTT, which notifies the binding on every pass.
        /// </summary>
        void MT()
        {
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }

        #endregion
    }
}
