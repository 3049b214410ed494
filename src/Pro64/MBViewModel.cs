/*
 * Three page view models drive a keyboard's mix-button lighting modes: breath, EQ and gradient.
 * Each is a lazily created single instance whose properties read and write the shared settings in
 * NavigationViewModel.Instance.mixButtom rather than fields of their own. Setters store a new
 * value and bump newTaskID, and the EQ setters also copy each value into the fastConnList entry
 * picked by conn_index. Opening a page through PageCmd sets up the page worker once, sets mre,
 * records the mode in MB_Mode and enables the page, while closing clears IsEnabled.
 * PageThread_Proc packs the current settings into the next row of the connected device's send
 * buffer, a ring of 512 rows, and does nothing while conn_index is -1.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// Breath page view model. It holds no settings of its own: speed, colour and the custom-colour
    /// flag live in mixButtom.breath, so other code reading that object sees the same values this
    /// page shows.
    /// </summary>
    public class MB_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, null until the first read.
        /// </summary>
        static private MB_BreathViewModel _Instance = null;
        /// <summary>
        /// Created on the first get. The setter swaps the instance, and assigning null makes the
        /// next get build a fresh one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_BreathViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Reads and writes speed1 of the breath settings. The setter casts to ushort, which keeps
        /// only the low 16 bits, so 70000 is stored as 4464.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                // Only a real change bumps newTaskID, so writing the current value again does
                // nothing.
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;  //改变任务
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from the stored r, g and b, so its alpha is always the
        /// opaque value that Color.FromRgb gives.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r,
                                                         NavigationViewModel.Instance.mixButtom.breath.g,
                                                         NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Writes are ignored while IsEnabled is false, which is the state the CLOSE
                // command leaves.
                if (IsEnabled)
                {
                    // Only R, G and B are compared and stored, and the brush's alpha is dropped.
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;  //改变任务
                    }
                }
            }
        }

        /// <summary>
        /// Raw flag byte sent as byte 7 of the breath packet. Unlike the other setters, this one
        /// bumps newTaskID on every write, even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;  //改变任务
            }
        }


        /// <summary>
        /// Runs the page command with "Open", which matches OPEN only because PageCmd_Execute
        /// parses names ignoring case.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Always allowed, so PageCmd can run at any time, including straight from
        /// LoadedCmd_Execute.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            // The parameter must be a string, and any other type makes this cast throw
            // InvalidCastException.
            string pname = (string)parameter;

            // Enum.Parse with ignoreCase true, so "Open", "open" and "OPEN" all match. A name not
            // in MB_BreathPageCmd throws ArgumentException, and there is no default branch, so
            // other members do nothing.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), pname, true))
            {
                case MB_BreathPageCmd.OPEN:
                    // The page worker is set up only on the first open, and while tPage is
                    // non-null later opens reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    // mre is set here and reset on CLOSE, pairing it with the open and closed
                    // states of the page.
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH; //设置当前页面为3
                    newTaskID++;  //改变任务
                    // IsEnabled goes true last, after the mode is recorded, and from here on
                    // BreathColor accepts writes.
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Packs the breath settings into the current row of the connection's send buffer. Bytes 0
        /// to 2 are fixed header values, 3 and 4 hold the speed low byte first, 7 holds the
        /// custom-colour flag and 8 to 10 the colour. Bytes 5 and 6 are not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is connected, and no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                // Little-endian split: a speed of 1500 (0x05DC) gives byte 3 = 0xDC (220) and byte
                // 4 = 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                //添加自定义颜色标记(6B单模)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // BreathColor is read once per channel, and each read builds a fresh brush from
                // the same stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // Advance to the next row and wrap at 512, so the buffer works as a ring: a
                // writeAddr of 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }



    }






    /// <summary>
    /// EQ page view model. Its speeds and six spectrum gains live in mixButtom.eq and are mirrored
    /// into the active connection's own fields whenever a setter runs with a device connected.
    /// </summary>
    public class MB_EqViewModel : ViewModelBase
    {
        static private MB_EqViewModel _Instance = null;
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_EqViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// EQ mode byte, sent as byte 7 of the packet. Changes bump newTaskID only when the value
        /// differs.
        /// </summary>
        public byte EqMode
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.mode; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;  //改变任务
                }
            }
        }

        /// <summary>
        /// Sent as byte 8 of the EQ packet, with the same change-only rule as EqMode.
        /// </summary>
        public byte EqButtomMode
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.buttomMode; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;  //改变任务
                }
            }
        }

        /// <summary>
        /// Stored in mixButtom.eq.stream_speed and sent as bytes 3 and 4, low byte first.
        /// </summary>
        public UInt16 StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.stream_speed; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;  //改变任务
                }
                // The copy to the connection runs on every write, not just on change. A connection
                // whose value differs from mixButtom is brought back in line even when the
                // mixButtom value was already equal.
                if (NavigationViewModel.Instance.conn_index != -1) 
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
            }
        }

        /// <summary>
        /// Stored in spec_speed and sent as bytes 5 and 6. The connection copy goes to its
        /// eq_spec_style field.
        /// </summary>
        public UInt16 SpecSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_speed; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
            }
        }

        /// <summary>
        /// Signed gain, sent as byte 9 after a cast to byte, which keeps the two's-complement bits:
        /// -10 becomes 246.
        /// </summary>
        public SByte MainGain
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.main_gain; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
            }
        }

        /// <summary>
        /// SpecGain1 to SpecGain6 map in order to spec_gain1 to spec_gain6 in mixButtom.eq, to
        /// spec_gain[0] to spec_gain[5] on the connection, and to bytes 10 to 15 of the packet.
        /// </summary>
        public SByte SpecGain1
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
            }
        }

        public SByte SpecGain2
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
            }
        }

        public SByte SpecGain3
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain3; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
            }
        }

        public SByte SpecGain4
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain4; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
            }
        }

        public SByte SpecGain5
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain5; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
            }
        }

        public SByte SpecGain6
        {
            get { return NavigationViewModel.Instance.mixButtom.eq.spec_gain6; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID++;  //改变任务
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
            }
        }





        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Leaving the view resets mre, because the CLOSE command below only clears IsEnabled.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            string pname = (string)parameter;

            // Same case-insensitive parse as the other pages, and an unknown name throws
            // ArgumentException.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), pname, true))
            {
                case MB_EqPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ; //设置当前页面为1
                    newTaskID++;  //改变任务
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Opens the Windows Sound control panel applet (control mmsys.cpl), where
                        // recording devices are chosen.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("control", "mmsys.cpl"));
                    }
                    catch 
                    {
                        // Any failure to start the process is caught and reported in a message
                        // box, and the command then finishes normally.
                        System.Windows.MessageBox.Show("写入注册表时发生错误");
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                // Restores the stream speed, spectrum speed and gains to fixed defaults.
                case MB_EqPageCmd.EQ_EXT_RESET:
                    EqExtReset();
                    break;
                // Other MB_EqPageCmd members parse without error but do nothing.
                default:
                    break;
            }
        }


        /// <summary>
        /// Works like the breath packet, but byte 2 carries mixButtom.mode instead of a fixed value
        /// and bytes 3 to 15 are all filled. Bytes 3-4 hold the stream speed, 5-6 the spectrum
        /// speed, 7 the mode, 8 the button mode, 9 the main gain and 10-15 the six spectrum gains.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Bytes are written out of index order, and only the position in the row matters.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;
                // A stream speed of 12000 (0x2EE0) gives byte 3 = 0xE0 and byte 4 = 0x2E.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);
                // Signed values cast to byte keep their bit pattern, so a gain of -10 is sent as
                // 0xF6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;
                // Same 512-row wrap as the breath packet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Resets the EQ speeds and gains to defaults in both mixButtom.eq and the active
        /// connection: stream 12000, spectrum 1500, first gain -10 and the rest 0. With conn_index
        /// at -1 nothing changes, not even mixButtom, and EqMode, EqButtomMode and MainGain always
        /// keep their values.
        /// </summary>
        void EqExtReset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fields are written directly, bypassing the property setters, so no setter bumps
                // newTaskID or notifies the view. Both steps are done once at the end.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                // Gains are copied from mixButtom right after it was set, which keeps the two
                // copies identical without repeating the literals.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                // Without these notifications, bound controls keep showing the old values, since
                // the setters were bypassed. The names are string literals, so renaming a property
                // means updating them too.
                newTaskID++;  //改变任务
                RaisePropertyChanged("SpecGain1");
                RaisePropertyChanged("SpecGain2");
                RaisePropertyChanged("SpecGain3");
                RaisePropertyChanged("SpecGain4");
                RaisePropertyChanged("SpecGain5");
                RaisePropertyChanged("SpecGain6");
                RaisePropertyChanged("StreamSpeed");
                RaisePropertyChanged("SpecSpeed");
            }
        }
        /// <summary>
        /// Backed by _TTTT. Each set raises a change notice for TTTT, even when the value is the
        /// same.
        /// </summary>
        public string TTTT { 
            get
            {
                return _TTTT;
            }
            set
            {
                _TTTT = value;
                RaisePropertyChanged("TTTT");

            }


        }

        private string _TTTT;
    }

    /// <summary>
    /// Gradient page view model, whose only setting is a speed held in mixButtom.gradient.speed1.
    /// </summary>
    public class MB_GradientViewModel : ViewModelBase
    {
        static private MB_GradientViewModel _Instance = null;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_GradientViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Same ushort truncation and change-only rule as BreathSpeed.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;  //改变任务
                }
            }
        }

        /// <summary>
        /// Opens the page through PageCmd with "Open", just as the breath page does.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            string pname = (string)parameter;

            // Case-insensitive parse where unknown names throw. There is no default branch, so
            // members other than OPEN and CLOSE do nothing.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), pname, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // The worker is created only once per instance, and later opens reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT; //设置当前页面为4
                    newTaskID++;  //改变任务
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Shortest packet: bytes 0 and 1 are fixed, byte 2 is mixButtom.mode, and bytes 3 and 4
        /// hold the speed low byte first. The rest of the row is left as it was.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                // Same ring advance as the other pages. All three pages write into the same send
                // buffer of the active connection.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

}
