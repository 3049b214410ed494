/*
 * Keeps the keyboard's audio-equalizer settings and queues them for the connected device. The
 * mode, the button mode and the two speeds live in NavigationViewModel.Instance.mixButtom.eq. The
 * main gain and the six band gains live in eqGainData, in one of two rows chosen by spec_speed.
 * The setters update this shared state and increment newTaskID on a change, and while a connection
 * is active most of them also copy the value into that connection's entry in fastConnList. Page
 * commands open or close the page, launch the sound control panel, switch gain rows or zero the
 * band gains, and PageThread_Proc writes the current values into one row of the connection's send
 * buffer.
 */
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Drawing.Imaging;


namespace RenraDex.Keyboard.ID68
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read. The setter replaces the shared instance, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        private static MB_EqViewModel instance;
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
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Only a changed value is stored. While a connection is active, mode 2 sets the
        /// connection's spec_count to 14 and any other mode sets it to 6. With no connection, this
        /// setter leaves spec_count as it was.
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
                        if (value == 2)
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
        /// Stored only when it changes. Unlike its neighbours, this setter doesn't touch the
        /// connection entry.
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
        /// The model value and newTaskID change only when the value differs. While connected,
        /// though, the connection's eq_stream_speed is compared and synced on every assignment, so
        /// setting the same value again still brings a stale connection entry in line.
        /// </summary>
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
        /// Chooses which eqGainData row the gain properties use: 1 selects row 0 and any other
        /// value selects row 1.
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

                    // These self-assignments run after spec_speed has changed, so each getter now
                    // reads the newly selected row. Each setter writes that value back unchanged
                    // and copies it into the connection's main_gain or spec_gain slot. For
                    // example, going from 1 to 2 while gain[1,0] holds -3 leaves eqGainData as it
                    // is and sets spec_gain[0] to -3. Placed before the spec_speed assignment,
                    // they would push the old row's values instead.
                    MainGain = MainGain;
                    SpecGain1 = SpecGain1;
                    SpecGain2 = SpecGain2;
                    SpecGain3 = SpecGain3;
                    SpecGain4 = SpecGain4;
                    SpecGain5 = SpecGain5;
                    SpecGain6 = SpecGain6;

                    // The gain setters raise no notifications themselves, so the bound controls
                    // are told here that all seven gains now come from the other row.
                    OnPropertyChanged("MainGain");
                    OnPropertyChanged("SpecGain1");
                    OnPropertyChanged("SpecGain2");
                    OnPropertyChanged("SpecGain3");
                    OnPropertyChanged("SpecGain4");
                    OnPropertyChanged("SpecGain5");
                    OnPropertyChanged("SpecGain6");

                    newTaskID++;
                }

                // While connected, the connection's eq_spec_style takes the raw speed value on
                // every assignment, whether or not it changed.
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
        /// Uses main_gain[0] when spec_speed is 1 and main_gain[1] otherwise. The model row and
        /// newTaskID change only on a new value, but while connected the connection's main_gain is
        /// synced on every assignment. SpecSpeed relies on this to push values through a
        /// self-assignment.
        /// </summary>
        public sbyte MainGain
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
        /// Band 1: column 0 of the selected gain row, mirrored into the connection's spec_gain[0].
        /// It follows the same rules as MainGain.
        /// </summary>
        public sbyte SpecGain1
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
        /// Band 2: column 1 of the selected row, mirrored into spec_gain[1].
        /// </summary>
        public sbyte SpecGain2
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
        /// Band 3: column 2 of the selected row, mirrored into spec_gain[2].
        /// </summary>
        public sbyte SpecGain3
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
        /// Band 4: column 3 of the selected row, mirrored into spec_gain[3].
        /// </summary>
        public sbyte SpecGain4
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
        /// Band 5: column 4 of the selected row, mirrored into spec_gain[4].
        /// </summary>
        public sbyte SpecGain5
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
        /// Band 6: column 5 of the selected row, mirrored into spec_gain[5].
        /// </summary>
        public sbyte SpecGain6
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
        /// Reads and writes the inverse of MixEQ's manual flag. This page holds no state for it and
        /// raises no change notification.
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

        /// <summary>
        /// Loading runs the OPEN command, the same path as an explicit open.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Only resets mre. IsEnabled keeps its value until CLOSE runs.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }

        /// <summary>
        /// Does something only while a connection is active; with none, nothing is reset.
        /// stream_speed is written straight to the model, bypassing the StreamSpeed setter. The
        /// band gains are zeroed through their setters, which zero only the row selected by
        /// spec_speed and leave the other row as it was. The main gain is neither reset nor
        /// announced.
        /// </summary>
        private void InitEqParam()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                SpecGain1 = 0;
                SpecGain2 = 0;
                SpecGain3 = 0;
                SpecGain4 = 0;
                SpecGain5 = 0;
                SpecGain6 = 0;

                // These direct writes repeat what the gain setters already mirrored. They also set
                // the connection's stream speed, which the direct model write above doesn't reach.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;
                // One increment covers the whole reset, on top of any the gain setters made.
                newTaskID++;

                // Needed because neither the direct stream_speed write nor the gain setters raise
                // notifications.
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored, and a name that is not an MB_EqPageCmd member makes Enum.Parse
            // throw.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    {
                        // The page thread is created only on the first open; later opens just set
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // As on the donut page, this page's report carries this constant in byte 2.
                        NavigationViewModel.Instance.MB_Mode = 0x01;

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Opens the Windows Sound control panel. Any exception from the launch
                            // is caught and reported in a message box.
                            System.Diagnostics.Process.Start("control.exe", "mmsys.cpl");
                        }
                        catch
                        {
                            MessageBox.Show("无法打开系统声音设备选择");
                        }
                    }
                    break;
                // Both style commands choose the gain row through SpecSpeed: 1 uses row 0 and 2
                // uses row 1. A real change also pushes that row's gains to the connection.
                case MB_EqPageCmd.STYLE_DYANMIC:
                    SpecSpeed = 1;
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    SpecSpeed = 2;
                    break;
                // CLOSE only clears IsEnabled; mre is reset by UnloadedCmd_Execute.
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    InitEqParam();
                    break;
            }
        }

        /// <summary>
        /// Skipped while conn_index is -1. Otherwise the row at writeAddr gets both speeds
        /// little-endian, the two modes, and the gains cast to bytes. Byte 3 is not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                int offset = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 1] = 0x5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 2] = 1;

                // The fields are not written in byte order. That does no harm, since all of them
                // go into the same row before writeAddr advances.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 8] = EqMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 9] = EqButtomMode;
                // A StreamSpeed of 500 is written as 244 in byte 4 and 1 in byte 5. SpecSpeed uses
                // the same order in bytes 6 and 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 4] = (byte)(StreamSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 5] = (byte)((StreamSpeed >> 8) & 0xFF);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 6] = (byte)(SpecSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 7] = (byte)((SpecSpeed >> 8) & 0xFF);

                // The sbyte-to-byte cast keeps the two's-complement bits, so a gain of -3 is sent
                // as 253.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 10] = (byte)(MainGain);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 11] = (byte)(SpecGain1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 12] = (byte)(SpecGain2);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 13] = (byte)(SpecGain3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 14] = (byte)(SpecGain4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 15] = (byte)(SpecGain5);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 16] = (byte)(SpecGain6);

                // Wrapping modulo 512 lets the buffer reuse row 0 after row 511. Every field of
                // the current row is written before this advance.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Wraps the private string TT and raises a change notification on every set, even when the
        /// value is unchanged.
        /// </summary>
        public String TTTT
        {
            get
            {
                return TT;
            }
            set
            {
                TT = value;
                OnPropertyChanged("TTTT");
            }
        }

        private String TT;



    }
}
