/*
 * Exposes the EQ lighting settings as properties over the shared
 * NavigationViewModel.Instance.mixButtom.eq record: mode, bottom mode, stream and spectrum speeds,
 * main gain and six spectrum gains. Each speed and gain setter writes in two places. It updates
 * that record and increments newTaskID on a change. It also updates the matching field of the
 * active fastConnList entry when conn_index is not -1. The page commands open the page, close it,
 * open the Windows recording-device panel, or restore default speeds and gains through EqExtReset.
 * PageThread_Proc packs every setting into the active connection's next send-buffer row, which
 * wraps at 512.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_EqViewModel : ViewModelBase
    {
        private string _ttt;

        public string TTTT
        {
            get { return _ttt; }
            set { _ttt = value;NotifyPropertyChanged("TTTT"); }
        }


        /// <summary>
        /// Only a changed value increments newTaskID, so writing the same mode again has no effect.
        /// Byte 7 of each queued row carries this value.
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
        /// Uses the same change check as EqMode. Byte 8 of each queued row carries this value.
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
        /// The two writes are checked separately. The connection's eq_stream_speed is updated even
        /// when mixButtom already held the value, but only a change in mixButtom increments
        /// newTaskID.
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
                // When conn_index is -1, the connection copy is skipped and only the shared record
                // changes.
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
        /// The connection copy lives in eq_spec_style. EqExtReset writes this same pair of fields
        /// together.
        /// </summary>
        public UInt16 SpecSpeed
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
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        /// <summary>
        /// A signed gain, copied to the connection's main_gain. It is queued as its
        /// two's-complement byte, so -10 goes out as 0xF6.
        /// </summary>
        public SByte MainGain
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        /// <summary>
        /// SpecGain1 to SpecGain6 map in order to spec_gain[0] to spec_gain[5] of the connection
        /// entry and to bytes 10 to 15 of each queued row. That array must therefore hold at least
        /// six elements.
        /// </summary>
        public SByte SpecGain1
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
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
        public SByte SpecGain3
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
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
        public SByte SpecGain5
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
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
        /// <summary>
        /// Created on the first read of Instance. The public setter replaces it, and later reads
        /// return the assigned object.
        /// </summary>
        static MB_EqViewModel _Instance;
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
        /// Loading the page runs the same steps as the OPEN command, passing the enum name "OPEN"
        /// as the string PageCmd_Execute parses.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(""+MB_EqPageCmd.OPEN);
        }
        /// <summary>
        /// Leaving the page resets mre here. The CLOSE command only clears IsEnabled, so mre stays
        /// set until this runs.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsed case-insensitively by member name. A null or unknown string makes Enum.Parse
            // throw before any case runs.
            MB_EqPageCmd eqkeyPageCmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (String)parameter, true);
            switch (eqkeyPageCmd)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        // The page thread is created only at the first OPEN. Later opens set mre,
                        // switch MB_Mode to EQ and increment newTaskID again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                // The argument mmsys.cpl,,1 opens the Sound control panel on its tab at index 1,
                // the Recording tab.
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo("ControlPanel.exe", "mmsys.cpl,,1"));
                        }
                        catch
                        {
                            // Any failure to start ControlPanel.exe is caught here. A message box
                            // tells the user to set the device by hand, so the command does not
                            // throw.
                            MessageBox.Show("启动设置界面失败，请手动设置。");
                        }
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                    }
                    break;
                // Restores the default speeds and gains, both in the shared record and on the
                // active connection.
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        EqExtReset();
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // fastConnList is indexed by conn_index, so nothing is queued while it is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row layout is: bytes 0 and 1 fixed, byte 2 the current shared
                // mixButtom.mode, bytes 3-4 stream speed, 5-6 spectrum speed, 7 and 8 the two
                // modes, 9 main gain, and 10-15 the six spectrum gains. The assignments below are
                // not written in index order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;
                // Both speeds go out little-endian. The default 12000 (0x2EE0) puts 0xE0 and 0x2E
                // in bytes 3 and 4, and 1500 (0x05DC) puts 0xDC and 0x05 in bytes 5 and 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (Byte)(SpecSpeed >> 8);
                // Casting SByte to Byte keeps the bit pattern, so a gain of -10 is sent as 0xF6
                // (246) and a gain of 10 as 0x0A.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (Byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (Byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (Byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (Byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (Byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (Byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (Byte)SpecGain6;

                // Step to the next row and wrap: 511 becomes 512, then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Sets stream speed 12000, spectrum speed 1500, spectrum gain 1 to -10 and gains 2 to 6 to
        /// 0. It writes the shared record and the active connection entry directly instead of going
        /// through the setters. With conn_index at -1 nothing changes, not even the shared record.
        /// MainGain, EqMode and EqButtomMode keep their values.
        /// </summary>
        void EqExtReset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;

                // The connection's gains are copied from the record just set, so both sides hold
                // identical values afterwards.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                // Because the setters were bypassed, newTaskID is incremented once here. Each
                // reset property is also announced so bound controls read the new values.
                newTaskID++;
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

        void StartTestValueThread()
        {
            Thread thread = new Thread(TestValueThread_Proc);
            thread.Start();
        }

        void TestValueThread_Proc()
        {
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
    }
}
