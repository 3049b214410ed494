/*
 * Holds the equalizer settings kept in NavigationViewModel.Instance.mix_buttom.eq and turns them
 * into fixed-layout reports for the connected device. Each setter writes the shared eq field only
 * when the value changes and then increments newTaskID. Eight of the ten settings also copy the
 * value into the active fastConnList entry. PageCmd_Execute handles OPEN, CLOSE, SET_RECORD_DEVICE
 * and EQ_EXT_RESET; OPEN creates the page thread when tPage is null, sets mre and switches MB_Mode
 * to EQ. PageThread_Proc fills bytes 0 to 15 of the next slot in the device's send buffer,
 * wrapping its write index at 512. A separate thread, started on load, keeps TTTT copied from
 * CommonMusic.Instance.TestValue.
 */
using RenraDex.Helpers;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    /// <summary>
    /// View model for the equalizer page. It keeps no settings of its own: every property reads and
    /// writes through NavigationViewModel.Instance, so any instance or page sees the same values.
    /// </summary>
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It is null until the first get creates an object, or it
        /// holds whatever was last assigned to Instance.
        /// </summary>
        private static MB_EqViewModel m_instance;
        /// <summary>
        /// Public, so instances other than Instance can be created. Because all state lives in
        /// NavigationViewModel.Instance, they share the same settings.
        /// </summary>
        public MB_EqViewModel() { }

        /// <summary>
        /// Lazily created shared instance, with no locking. The setter lets callers swap the
        /// instance, and a later get creates a new one only if null was assigned.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new MB_EqViewModel();
                return m_instance;
            }
            set { m_instance = value; }
        }

        /// <summary>
        /// Sent as byte 7 of each report. The setter writes the field and increments newTaskID only
        /// on a change. Unlike the speeds and gains, this value is not copied into the connection
        /// entry.
        /// </summary>
        public byte Mode
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.mode = value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Sent as byte 8 of each report. It uses the same change-only write and newTaskID
        /// increment as Mode, and it is also not copied into the connection entry.
        /// </summary>
        public byte SpecIndex
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.fre_num;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.fre_num != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.fre_num = value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Sent little-endian in bytes 3 and 4. None of these setters raise a change notification,
        /// so ResetEqExt raises them itself after writing the fields directly.
        /// </summary>
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.stream_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.stream_speed = value;
                    newTaskID++;
                }
                // This check runs whether or not the eq value changed, so a connection entry that
                // differs from the shared value is brought back in line. A conn_index of -1 means
                // there is no active connection, and the copy is skipped.
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                }
            }
        }

        /// <summary>
        /// Sent little-endian in bytes 5 and 6. In the connection entry, this value is copied into
        /// eq_spec_style.
        /// </summary>
        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value) 
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                }
            }
        }

        /// <summary>
        /// Sent as byte 9. The cast from sbyte sends a negative gain as its two's-complement byte,
        /// so -10 becomes 246.
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.main_gain;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.main_gain = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                }
            }
        }

        /// <summary>
        /// SpecGain1 to SpecGain6 follow the same pattern. Each maps to one eq field, is copied
        /// into spec_gain[0] to spec_gain[5] of the active connection, and is sent in bytes 10 to
        /// 15 in that order.
        /// </summary>
        public sbyte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain1;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                }
            }
        }

        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain2;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                }
            }
        }

        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain3;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                }
            }
        }

        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain4;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                }
            }
        }

        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain5;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                }
            }
        }

        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.eq.spec_gain6;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }
        #region 方法

        /// <summary>
        /// Starts the TTTT polling thread, then runs OPEN through PageCmd, so loading the page
        /// takes the same path as an explicit OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            StartTestValueThread();

            // This runs on every load, but the polling thread is only started once.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Only resets mre; IsEnabled and MB_Mode keep their values. On this page CLOSE does not
        /// touch mre, so unloading is where the reset happens.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command string ignoring case, so "open" works. A name not in MB_EqPageCmd
            // throws ArgumentException, and a non-string parameter fails the cast with
            // InvalidCastException.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit is skipped whenever tPage is already non-null. mre is set on
                    // every OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Switches the shared mode to EQ and increments newTaskID, as the setters do
                    // on each change, then enables the page.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Launches SndVol.exe with the -r argument. Any exception from the start
                        // is caught, and a message box asks the user to enable the disabled device
                        // from the recording tab of the sound control panel.
                        System.Diagnostics.Process.Start(new ProcessStartInfo(@"SndVol.exe", @"-r"));

                    }
                    catch
                    {
                        MessageBox.Show("打开录音设备失败，请在 声音控制面板-录制 规则，右键启用被禁用的设备");
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    // Only disables the page; the page thread and mre are left as they are.
                    this.IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    ResetEqExt();
                    break;
                default:
                    break;
            }
        }
        #region IPageVM
        /// <summary>
        /// Does nothing without an active connection. Otherwise it fills the slot at the send
        /// buffer's writeAddr and then advances writeAddr. The slot gets header bytes 0x08 and
        /// 0x05, the mix_buttom mode, both speeds low byte first, then Mode, SpecIndex, MainGain
        /// and six gains.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//fix
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = SpecIndex;
                // A ushort is split by truncating to its low byte, then shifting right by 8 for
                // the high byte. For example, StreamSpeed 12000 is 0x2EE0, so byte 3 gets 0xE0
                // (224) and byte 4 gets 0x2E (46).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // After a reset SpecSpeed is 1500, which is 0x05DC, so byte 5 gets 0xDC (220) and
                // byte 6 gets 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                // Gain bytes use the default unchecked cast, so a gain of -10 is written as 246
                // and a gain of 0 as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;
                // Advance, then wrap: a writeAddr of 511 becomes 512 and then 0, so slots are
                // reused as a ring of 512. The increment and the wrap are two separate writes to
                // the shared field.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Does nothing when no connection is active. Otherwise it writes defaults to both the
        /// shared eq block and the active connection entry: stream speed 12000, spec speed 1500,
        /// gain 1 at -10 and gains 2 to 6 at 0. Mode, SpecIndex and MainGain are left untouched.
        /// </summary>
        private void ResetEqExt()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fields are written directly rather than through the properties, so the setters'
                // per-change newTaskID increments are replaced by the single increment below.
                NavigationViewModel.Instance.mix_buttom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mix_buttom.eq.spec_speed = 1500;

                NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 = 0;


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = -10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;

                // One increment covers the whole reset. Notifications follow for each changed
                // property, because the direct field writes raised none.
                newTaskID++;
                NotifyPropertyChanged("StreamSpeed");
                NotifyPropertyChanged("SpecGain1");
                NotifyPropertyChanged("SpecGain2");
                NotifyPropertyChanged("SpecGain3");
                NotifyPropertyChanged("SpecGain4");
                NotifyPropertyChanged("SpecGain5");
                NotifyPropertyChanged("SpecGain6");
                NotifyPropertyChanged("SpecSpeed");
            }
        }

        #endregion
        #endregion
        /// <summary>
        /// Latest value copied by the polling thread; it is read and written only through TTTT.
        /// </summary>
        private string testValue;
        /// <summary>
        /// Raises a notification on every set, even when the value has not changed, so the polling
        /// loop notifies about once per millisecond.
        /// </summary>
        public string TTTT { get => testValue; set { 
                testValue = value; 
                NotifyPropertyChanged("TTTT"); } }
        /// <summary>
        /// Null until StartTestValueThread first runs. It serves only as the check that stops a
        /// second thread from starting.
        /// </summary>
        private Thread testValueThread;
        /// <summary>
        /// The polling thread is a foreground thread, started once, that loops forever, copying
        /// CommonMusic.Instance.TestValue into TTTT about every millisecond. Each copy raises a
        /// property-changed notification.
        /// </summary>
        private void StartTestValueThread()
        {
            // Stops a second loop from starting when the page is loaded again.
            if (testValueThread != null)
                return;
            Thread thread = new Thread(this.TestValueLoop);
            // The field is set before Start, so the check is already in place when the thread
            // begins.
            testValueThread = thread;
            thread.Start();
        }
        private void TestValueLoop()
        {
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
    }
}
