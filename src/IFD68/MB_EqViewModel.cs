/*
 * Backs the equalizer lighting page, whose settings live in
 * NavigationViewModel.Instance.mixButtom.eq. Each setter updates that store and increments
 * newTaskID only on a real change. All setters except EqMode and EqButtomMode also copy the value
 * into the fastConnList entry at conn_index whenever conn_index is not -1. Opening the page
 * creates the page thread once, calls mre.Set, selects EQ as MB_Mode and enables editing;
 * unloading calls mre.Reset. PageThread_Proc packs every setting into one send-buffer row, and
 * EQ_EXT_RESET restores the default speeds and gains in both stores and raises notifications for
 * them.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
    public class MB_EqViewModel : ViewModelBase
    {
        static MB_EqViewModel _instance;
        /// <summary>
        /// Built on the first read; assigning null makes the next read create a new instance, and
        /// assigning another object replaces the one every later read returns.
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
        /// Sent at offset 7 of each buffer row. It is kept only in mixButtom.eq and is not copied
        /// to the connection entry.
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
        /// Sent at offset 8. Like EqMode, it lives only in mixButtom.eq, and newTaskID changes only
        /// when the new byte differs.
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
        /// Works in two independent steps. First it stores the value in mixButtom.eq, incrementing
        /// newTaskID only if the value changed. Then, if conn_index is not -1, it copies the value
        /// into eq_stream_speed of the current connection entry. Because the second step does not
        /// depend on the first, a value already held in mixButtom still reaches a connection entry
        /// that holds something else, and in that case newTaskID is not incremented.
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
        /// Follows the same two-step pattern as StreamSpeed, but the connection-side copy goes into
        /// the entry's eq_spec_style field. EQ_EXT_RESET writes that same field when it resets
        /// SpecSpeed.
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
        /// A signed gain stored in mixButtom.eq.main_gain and copied into the entry's main_gain.
        /// EQ_EXT_RESET leaves it unchanged.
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
        /// SpecGain1 to SpecGain6 share one pattern: gain n is stored in spec_gainn of mixButtom.eq
        /// and copied into element n-1 of the connection entry's spec_gain array. SpecGain1
        /// therefore maps to spec_gain[0] and is sent at offset 10.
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

        /// <summary>
        /// Copied into spec_gain[1] and sent at offset 11; the reset sets it to 0.
        /// </summary>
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

        /// <summary>
        /// Copied into spec_gain[2] and sent at offset 12; the reset sets it to 0.
        /// </summary>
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

        /// <summary>
        /// Copied into spec_gain[3] and sent at offset 13; the reset sets it to 0.
        /// </summary>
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

        /// <summary>
        /// Copied into spec_gain[4] and sent at offset 14; the reset sets it to 0.
        /// </summary>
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

        /// <summary>
        /// Copied into spec_gain[5], the last array element the page uses, and sent at offset 15;
        /// the reset sets it to 0.
        /// </summary>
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
        public override void LoadedCmd_Execute(object parameter)
        {

            // Loading enters the page through the same OPEN command a control would send.
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading calls mre.Reset but leaves IsEnabled as it is. The CLOSE command does the
            // opposite: it clears IsEnabled and leaves mre untouched.
            mre.Reset();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is parsed without regard to case. A name that is not in MB_EqPageCmd
            // makes Enum.Parse throw, and a non-string parameter fails the cast.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    // The page thread is created only once, while tPage is null; later OPENs only
                    // call mre.Set and reselect the mode.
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
                        // Runs Control.exe with mmsys.cpl,,1, which opens the Windows Sound
                        // control panel on the tab at index 1. Any exception from the launch is
                        // caught and turned into a message box, so the command never propagates a
                        // failure.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Control.exe", " mmsys.cpl,,1"));
                    }
                    catch
                    {
                        MessageBox.Show("请先安装 驱动大师 软件后，再运行此操作！");
                    }

                    break;
                case MB_EqPageCmd.CLOSE:

                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    // Restores the default speeds and gains; EQ_EXT_RESET does nothing when
                    // conn_index is -1.
                    EQ_EXT_RESET();
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is queued and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are fixed values. Byte 2 is the shared mixButtom.mode rather than
                // a constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Offsets are filled out of order. The final row layout is: 3 and 4 for
                // StreamSpeed, 5 and 6 for SpecSpeed, 7 for EqMode, 8 for EqButtomMode, 9 for
                // MainGain and 10 to 15 for the six spectrum gains.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;

                // Both speeds are written low byte first. For example, 12000 is written as 224 at
                // offset 3 and 46 at offset 4, and 1500 as 220 at offset 5 and 5 at offset 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);

                // Casting a signed gain to byte keeps its two's-complement bits, so -10 is sent as
                // 246 and 0 as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;


                // The index wraps within 512 rows: writing row 511 moves it to 512, which the
                // modulo folds back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Writes the defaults directly into the backing fields and skips the setters, so it
        /// increments newTaskID and raises a change notification for each reset property itself.
        /// StreamSpeed becomes 12000, SpecSpeed 1500, SpecGain1 -10 and the other five gains 0.
        /// MainGain, EqMode and EqButtomMode keep their values.
        /// </summary>
        private void EQ_EXT_RESET()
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


                // The connection entry gets the same speeds; the spectrum speed goes into
                // eq_spec_style, the field the SpecSpeed setter also targets.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;

                // The connection-side gains are copied from the mixButtom fields that were just
                // reset, so both stores end up holding identical values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                newTaskID++;

                this.NotifyPropertyChanged("StreamSpeed");
                this.NotifyPropertyChanged("SpecSpeed");
                this.NotifyPropertyChanged("SpecGain1");
                this.NotifyPropertyChanged("SpecGain2");
                this.NotifyPropertyChanged("SpecGain3");
                this.NotifyPropertyChanged("SpecGain4");
                this.NotifyPropertyChanged("SpecGain5");
                this.NotifyPropertyChanged("SpecGain6");
            }
        }

        private string _TTTT;
        /// <summary>
        /// A plain string property that raises a change notification on every assignment, even when
        /// the value does not change.
        /// </summary>
        public string TTTT
        {
            get { return _TTTT; }
            set
            {
                _TTTT = value;
                this.NotifyPropertyChanged("TTTT");
            }
        }
    }
}
