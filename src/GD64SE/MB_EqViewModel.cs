/*
 * Exposes the EQ settings in NavigationViewModel.Instance.mixButtom.eq as bindable properties,
 * mirrors the speeds and gains into the active fastConnList entry, and queues the settings in that
 * connection's send buffer. Each speed or gain setter first updates the shared eq record, bumping
 * newTaskID only when the value changes. It then copies the value into the connection entry
 * whenever conn_index is not -1. OPEN creates the page thread once, sets mre, switches MB_Mode to
 * EQ and enables the page. Unloading resets mre, while CLOSE only clears IsEnabled. EQ_EXT_RESET
 * writes default speeds and gains into both stores and raises change notifications.
 * PageThread_Proc fills indices 0 to 15 of one buffer slot per call.
 */
namespace RenraDex.Keyboard.GD64SE
{
    using System;
    using System.Windows;

    public class MB_EqViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Filled lazily by the Instance getter. The public constructor still lets other code
        /// create separate instances.
        /// </summary>
        static MB_EqViewModel instance;
        public MB_EqViewModel() { }
        public static MB_EqViewModel Instance
        {
            // The instance is created on first read. Setting null through the setter makes the
            // next read build a new one.
            get
            {
                if (instance == null)
                {
                    instance = new MB_EqViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// This value lives only in the shared eq record. Unlike the speed and gain setters, this
        /// setter does not mirror it into the connection entry.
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
                }
            }
        }
        /// <summary>
        /// This value is also kept only in the eq record. PageThread_Proc sends it in byte 8.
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
        /// The setter updates the eq record first and then the connection's eq_stream_speed. That
        /// keeps both stores equal while a device is connected.
        /// </summary>
        public ushort StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.stream_speed; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                // The mirror step compares against the connection's own copy, so it can still
                // write when the eq record already held the value. With no connection, only the eq
                // record changes.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        /// <summary>
        /// The spec speed is mirrored into the connection's eq_spec_style field. EQ_EXT_RESET sets
        /// that field to the same default, 1500, that it gives spec_speed.
        /// </summary>
        public ushort SpecSpeed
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
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        /// <summary>
        /// Gains are signed bytes from -128 to 127. MainGain is mirrored into the connection's
        /// main_gain, but EQ_EXT_RESET leaves it unchanged.
        /// </summary>
        public sbyte MainGain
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                            conn_index].main_gain = value;
                    }
                }
            }
        }
        /// <summary>
        /// SpecGain1 to SpecGain6 map in order to spec_gain[0] to spec_gain[5] of the connection
        /// entry. If these indices change, the connection copy will no longer match the bound
        /// properties.
        /// </summary>
        public sbyte SpecGain1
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
                    // Index 0 pairs with SpecGain1; the next five setters use indices 1 to 5.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }
        public sbyte SpecGain2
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
        public sbyte SpecGain3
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
        public sbyte SpecGain4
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        public sbyte SpecGain5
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        public sbyte SpecGain6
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                        conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.
                            Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Sends the OPEN command through PageCmd when the page loads.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// On unload, mre is reset here because the CLOSE command in this class does not touch it.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A null or non-string parameter makes Enum.Parse throw
            // ArgumentNullException, and an unknown command name throws ArgumentException.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd),
                (parameter as string), true))
            {
                case MB_EqPageCmd.OPEN:
                    // The page thread is created only on the first OPEN. Later OPENs only set mre
                    // again, set MB_Mode and bump newTaskID.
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
                        // Starts sndvol.exe with the -r argument. Any exception from the launch,
                        // such as a missing executable, is caught and shown as a message box with
                        // text from StringResource instead of propagating.
                        System.Diagnostics.Process.Start(new System.Diagnostics
                            .ProcessStartInfo("sndvol.exe", "-r"));
                    }
                    catch
                    {
                        MessageBox.Show(Keyboard.GD64SE.StringResource.MB_EqPage_FailedToOpenVolumeMixer);
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                // Restores the default speeds and the six spec gains; EQ_EXT_RESET holds the
                // values.
                case MB_EqPageCmd.EQ_EXT_RESET:
                    EQ_EXT_RESET();
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, no slot is filled and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                   conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList
                   [NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList
                    [NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes the shared mixButtom.mode rather than a constant, so it carries
                // whatever mode NavigationViewModel holds at the moment of the write.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList
                    [NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    NavigationViewModel.Instance.mixButtom.mode;
                // The slot is filled out of index order: bytes 7 and 8 first, then 3 to 6, then 9
                // to 15.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList
                    [NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] =
                    EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList
                    [NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] =
                    EqButtomMode;
                // StreamSpeed is sent little-endian. The default 12000 (0x2EE0) puts 224 in byte 3
                // and 46 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index
                    ].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index
                    ].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // SpecSpeed follows in bytes 5 and 6. The default 1500 (0x05DC) gives 220 and 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);
                // The signed gains are cast to byte as two's complement, so a gain of -10 goes out
                // as 246 and 0 goes out as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                // Bytes 10 to 15 carry SpecGain1 to SpecGain6 in order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;
                // Advances to the next slot and wraps at 512, so after slot 511 the next record
                // lands in slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Runs only while connected. With conn_index at -1 it does nothing, so the eq record is
        /// not reset either.
        /// </summary>
        void EQ_EXT_RESET()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The fields are written directly rather than through the setters, so no per-field
                // newTaskID bumps or notifications happen. The single bump and the
                // RaisePropertyChanged calls below replace them.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;
                // The connection copy gets the same defaults: 12000 for eq_stream_speed and 1500
                // for eq_spec_style. The gains are copied from the freshly reset eq record, so
                // spec_gain[0] becomes -10 and the other five become 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                // One bump covers the whole reset. The notifications tell bound views to reread
                // StreamSpeed, SpecSpeed and the six gains. EqMode, EqButtomMode and MainGain are
                // not changed by the reset, so they get no notification.
                newTaskID++;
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
        /// <summary>
        /// Backing field for TTTT; nothing else in this class reads it.
        /// </summary>
        private string _TTTT;

        /// <summary>
        /// Raises a change notification on every set, even when the value is the same.
        /// </summary>
        public string TTTT
        {
            get { return _TTTT; }
            set { _TTTT = value; 
                RaisePropertyChanged("TTTT");
                }
        }
    }
}
