/*
 * Exposes the equalizer mode, button mode, stream and spectrum speeds, main gain and six band
 * gains as properties over NavigationViewModel.Instance.mixButtom.eq. Most of them are also
 * mirrored into the connected device's fastConnList entry. Setters increment the inherited
 * newTaskID only when the stored value changes, but they refresh the device copy on every
 * assignment while a device is connected. PageCmd opens the page, launches an external process,
 * picks a spectrum style or restores defaults, and unloading the view resets mre. PageThread_Proc
 * packs every setting into the next row of the device's 512-row send ring.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix96
{
    using System;
    using System.Diagnostics;
    using System.Windows;

    public class MB_EqViewModel : ViewModelBase
    {

        static MB_EqViewModel instance;
        /// <summary>
        /// Creates one shared instance on first read. The public setter can replace it, and
        /// assigning null makes the next read build a fresh one.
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

        /// <summary>
        /// Only mode 2 sets the device's spec_count to 18; any other value, including 0, sets it to
        /// 6. Setting the same mode again changes nothing. If no device is connected, only the
        /// stored mode and newTaskID change, and spec_count is not touched until the mode next
        /// changes.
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
                        if (value == 2)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 18;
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
        /// Stored only, with no device mirror. The value reaches the device solely through column 9
        /// of the row PageThread_Proc writes.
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
        /// The two halves are independent. The stored value and newTaskID change only when the
        /// value differs. The device's eq_stream_speed is compared and copied on every assignment
        /// while connected, so it catches up even when the stored value already matched.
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
        /// Mirrors into the device's eq_spec_style rather than a speed field. The STYLE_DYANMIC and
        /// STYLE_SLOW commands assign 1 and 2 through this setter, so both copies and newTaskID
        /// follow.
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
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }

        /// <summary>
        /// The signed gain is synced to the device's main_gain the same way as StreamSpeed.
        /// PageThread_Proc sends it as a raw byte, so -1 goes out as 255.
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }

        /// <summary>
        /// SpecGain1 to SpecGain6 share one pattern. Band n is stored in spec_gainn and mirrored
        /// into element n-1 of the device's spec_gain array, so SpecGain1 maps to index 0 and
        /// SpecGain6 to index 5.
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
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
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }

        public bool IsSoundDeviceAuto
        {
            // The getter and setter invert the value to and from
            // MixEQ.Instance._is_device_manual.
            get { return !MixEQ.Instance._is_device_manual; }
            set { MixEQ.Instance._is_device_manual = !value; }
        }

        /// <summary>
        /// Runs PageCmd with the string returned by Encode32.Decode(16800), taking the same parse
        /// path as a command sent from the view.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Encode3.Encode32.Decode(16800));
        }

        /// <summary>
        /// This is the only place this view model resets mre, because the CLOSE command below only
        /// clears IsEnabled.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // As in MB_BreathViewModel, the parameter must be a string naming an enum member,
            // matched ignoring case. A null parameter or an unknown name makes Enum.Parse throw
            // before any case runs.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so later OPEN
                    // commands only set mre, switch MB_Mode to EQ, bump newTaskID and enable the
                    // page.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                // The file name and arguments come from Encode32.Decode(20484) and Decode(20510).
                // Any exception from Process.Start, for example a missing file, is caught and
                // replaced by a message box showing Decode(20538). No settings change on this
                // path.
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(RenraDex.Encode3.Encode32.Decode(20484), RenraDex.Encode3.Encode32.Decode(20510));
                        System.Diagnostics.Process.Start(info);
                    }
                    catch
                    {
                        MessageBox.Show(RenraDex.Encode3.Encode32.Decode(20538));
                    }
                    break;

                // Assigning through SpecSpeed rather than the field makes the style change bump
                // newTaskID and reach eq_spec_style on the connected device.
                case MB_EqPageCmd.STYLE_DYANMIC:
                    this.SpecSpeed = 1;
                    break;

                case MB_EqPageCmd.STYLE_SLOW:
                    this.SpecSpeed = 2;
                    break;

                // mre is left set here, and only IsEnabled is cleared.
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;

                case MB_EqPageCmd.EQ_EXT_RESET:
                    eq_ext_reset();
                    break;

                default:
                    break;
            }
        }



        /// <summary>
        /// Each row is laid out by column. Columns 0-1 get 0x08 and 0x05, and column 2 gets the
        /// current mixButtom.mode. Columns 4-5 and 6-7 get StreamSpeed and SpecSpeed, each in
        /// little-endian order. Column 8 gets EqMode, 9 gets EqButtomMode, 10 gets MainGain, and
        /// 11-16 get the six band gains. With the reset defaults, StreamSpeed 500 (0x01F4) writes
        /// 0xF4 then 0x01, and SpecGain1 of -10 becomes 246 (0xF6). Column 3 keeps its old byte,
        /// and nothing is written while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.EqButtomMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)this.SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(this.SpecSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)this.MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)this.SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)this.SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)this.SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)this.SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)this.SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)this.SpecGain6;

                // Adding one and then taking the remainder keeps writeAddr in 0-511. For example,
                // 511 + 1 wraps to 0, so the next row overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        /// <summary>
        /// Restores defaults only while a device is connected; with conn_index at -1 nothing
        /// changes, not even the stored settings. It writes the backing fields directly instead of
        /// using the setters. Mode, button mode and main gain keep their current values.
        /// </summary>
        private void eq_ext_reset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;

                // The device copy is written without comparing first. The band gains are copied
                // from the values just reset above, so both sides hold identical numbers.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                // A single increment covers the whole reset, instead of one per setter call.
                newTaskID++;

                // The direct field writes above raise no change notifications. These eight calls,
                // one per name returned by Decode, refresh the bound view.
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20586));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20612));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20634));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20656));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20678));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20700));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20722));
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20744));
            }
        }
        public MB_EqViewModel()
        {
        }

        private string _TTTT;
        public string TTTT
        {
            get { return _TTTT; }
            // Every assignment raises a notification with the name from Decode(20766), even when
            // the value is unchanged.
            set
            {
                _TTTT = value;
                OnPropertyChanged(RenraDex.Encode3.Encode32.Decode(20766));
            }
        }
    }
}
