/*
 * Drives the keyboard's equalizer mode, keeping its settings in
 * NavigationViewModel.Instance.mixButtom.eq and its gains in NavigationViewModel.Instance.eq_gain.
 * Most setters also copy the value into the connected entry of fastConnList, which is skipped
 * while conn_index is -1. Gains are stored in two banks: spec_style 1 uses bank 0, and every other
 * style uses bank 1. Switching style re-pushes the selected bank through the gain setters. The
 * page commands open the page, switch style, open the system sound settings or reset the extended
 * EQ values. PageThread_Proc packs the current values into the next row of the device's 512-row
 * send ring.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the setter can replace it, and later reads
        /// return the replacement.
        /// </summary>
        private static MB_EqViewModel _Instance;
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
        /// A real change also sets the connected device's spec_count: mode 2 gives 14, and any
        /// other mode gives 6. Without a connection, only the stored mode and newTaskID change.
        /// </summary>
        public byte SpecMode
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
                    this.newTaskID++;
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == 2)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 14;
                        else
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                    }
                }
            }
        }
        /// <summary>
        /// newTaskID moves only when the stored back mode actually changes.
        /// </summary>
        public byte BackMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.back_mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.back_mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.back_mode = value;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// The model value and newTaskID change only when the speed differs. The device's
        /// eq_stream_speed is compared and synced separately, so it still catches up when the model
        /// already held the value.
        /// </summary>
        public ushort BackSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.back_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.back_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.back_speed = value;
                    this.newTaskID++;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                }
            }
        }
        /// <summary>
        /// Style 1 selects gain bank 0, and any other value selects bank 1; see the MainGain
        /// getter.
        /// </summary>
        public ushort SpecStyle
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_style;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_style = value;
                    // Each self-assignment reads a gain from the bank just selected and writes it
                    // back through its setter, which copies it to the device's main_gain and
                    // spec_gain. For example, switching from 1 to 2 pushes mb_main_gain[1] and
                    // mb_spec_gain[1, 0..5]. This must stay after the spec_style write above, or
                    // the old bank's values would be re-sent.
                    this.MainGain = this.MainGain;
                    this.SpecGain1 = SpecGain1;
                    this.SpecGain2 = SpecGain2;
                    this.SpecGain3 = SpecGain3;
                    this.SpecGain4 = SpecGain4;
                    this.SpecGain5 = SpecGain5;
                    this.SpecGain6 = SpecGain6;
                    //刷新UI
                    OnPropertyChanged("MainGain");
                    OnPropertyChanged("SpecGain1");
                    OnPropertyChanged("SpecGain2");
                    OnPropertyChanged("SpecGain3");
                    OnPropertyChanged("SpecGain4");
                    OnPropertyChanged("SpecGain5");
                    OnPropertyChanged("SpecGain6");

                    this.newTaskID++;
                }
                // Like BackSpeed, the device's eq_spec_style is synced outside the change check,
                // so it is corrected even when the model value was already equal.
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                }
            }
        }
        /// <summary>
        /// Reads and writes only the active bank: index 0 when spec_style is 1, otherwise index 1.
        /// The setter also mirrors the value into the device's main_gain. It does not touch
        /// newTaskID.
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_main_gain[0] : NavigationViewModel.Instance.eq_gain.mb_main_gain[1];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_main_gain[0] != value)
                        NavigationViewModel.Instance.eq_gain.mb_main_gain[0] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_main_gain[1] != value)
                        NavigationViewModel.Instance.eq_gain.mb_main_gain[1] = value;
                }
                // The device's main_gain has a single slot, so whichever bank is active overwrites
                // it.
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                }
            }
        }
        /// <summary>
        /// Band 1 of six. SpecGain1 to SpecGain6 share one pattern: column 0 to 5 of mb_spec_gain
        /// in the active bank, mirrored into the device's spec_gain[0] to spec_gain[5].
        /// </summary>
        public sbyte SpecGain1
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 0] : NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 0];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 0] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 0] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 0] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 0] = value;
                }
                // Device sync runs whether or not the bank value changed, so a stale device slot
                // is corrected by re-assigning the same gain.
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                }
            }
        }
        /// <summary>
        /// Column 1 of the active bank, mirrored into device slot spec_gain[1].
        /// </summary>
        public sbyte SpecGain2
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 1] : NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 1];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 1] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 1] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 1] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 1] = value;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                }
            }
        }
        /// <summary>
        /// Column 2 of the active bank, mirrored into device slot spec_gain[2].
        /// </summary>
        public sbyte SpecGain3
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 2] : NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 2];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 2] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 2] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 2] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 2] = value;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                }
            }
        }
        /// <summary>
        /// Column 3 of the active bank, mirrored into device slot spec_gain[3].
        /// </summary>
        public sbyte SpecGain4
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 3] : NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 3];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 3] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 3] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 3] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 3] = value;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                }
            }
        }
        /// <summary>
        /// Column 4 of the active bank, mirrored into device slot spec_gain[4].
        /// </summary>
        public sbyte SpecGain5
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 4] : NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 4];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 4] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 4] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 4] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 4] = value;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                }
            }
        }
        /// <summary>
        /// Column 5 of the active bank, mirrored into device slot spec_gain[5].
        /// </summary>
        public sbyte SpecGain6
        {
            get
            {
                return (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1) ? NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 5] : NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 5];
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_style == 1)
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 5] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[0, 5] = value;
                }
                else
                {
                    if (NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 5] != value)
                        NavigationViewModel.Instance.eq_gain.mb_spec_gain[1, 5] = value;
                }
                if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }

        /// <summary>
        /// Loading the view runs the OPEN page command through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
        }
        /// <summary>
        /// Unloading resets mre. The CLOSE command below only clears IsEnabled, so mre stays set
        /// until the view unloads.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming an mb_eq_page_cmd member, matched
            // case-insensitively; a non-string throws InvalidCastException, and an unknown name
            // makes Enum.Parse throw.
            mb_eq_page_cmd page_cmd = (mb_eq_page_cmd)Enum.Parse(typeof(mb_eq_page_cmd), (string)parameter, true);
            switch (page_cmd)
            {
                case mb_eq_page_cmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening reuses the
                    // existing page thread.
                    if (this.tPage == null)
                        this.PageThreadInit(30);
                    this.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.EQ;
                    this.newTaskID++;
                    this.IsEnabled = true;
                    break;
                // Starts the Windows control panel with the sounds page of mmsys.cpl. If the
                // process cannot be started, a message box asks the user to enable the driver's
                // recording device by hand.
                case mb_eq_page_cmd.SET_RECORD_DEVICE:
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("control", @"mmsys.cpl sounds"));
                    }
                    catch
                    {
                        MessageBox.Show("Please manually insert recording devices enabled by the driver, \n to restore optimal sound reactivity");
                    }
                    break;
                // Both style commands go through the SpecStyle setter, so they re-push the gains
                // of the newly chosen bank and refresh the bound gain controls.
                case mb_eq_page_cmd.STYLE_DYANMIC:
                    this.SpecStyle = 1;
                    break;
                case mb_eq_page_cmd.STYLE_SLOW:
                    this.SpecStyle = 2;
                    break;
                case mb_eq_page_cmd.CLOSE:
                    this.IsEnabled = false;
                    break;
                // Restores the extended EQ values; nothing happens without a connected device.
                case mb_eq_page_cmd.EQ_EXT_RESET:
                    ResetEqExt();
                    break;
            }
        }
        /// <summary>
        /// Each call writes one row of the send ring: byte 0 is 0x8, byte 1 is 5, byte 2 the
        /// current mixButtom.mode, bytes 4 and 5 the back speed low byte first, bytes 6 and 7 the
        /// spec style, byte 8 the spec mode, byte 9 the back mode, byte 10 the main gain, and bytes
        /// 11 to 16 band gains 1 to 6.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = SpecMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BackMode;
                // Low byte first: a back speed of 500 gives 0xF4 at byte 4 and 0x01 at byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BackSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BackSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecStyle);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(SpecStyle >> 8);

                // Gains are sbyte values reinterpreted as byte, so -3 is sent as 253 and 5 as 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(MainGain);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(SpecGain1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(SpecGain2);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(SpecGain3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(SpecGain4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(SpecGain5);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(SpecGain6);

                // Advance to the next row and wrap at 512, so a write after row 511 goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Runs only while a device is connected. It sets the back speed to 500 and zeroes the six
        /// band gains of the active style bank through their setters, then sets the same values
        /// directly on the device. It bumps newTaskID once and re-announces the gain properties.
        /// MainGain keeps its value but is still re-announced.
        /// </summary>
        private void ResetEqExt()
        {
            
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Written straight to the field, bypassing the BackSpeed setter, so neither its
                // device sync nor its newTaskID bump runs here.
                NavigationViewModel.Instance.mixButtom.eq.back_speed = 500;

                SpecGain1 = (sbyte)0;
                SpecGain2 = (sbyte)0;
                SpecGain3 = (sbyte)0;
                SpecGain4 = (sbyte)0;
                SpecGain5 = (sbyte)0;
                SpecGain6 = (sbyte)0;
                
                // The device speed is set directly because the BackSpeed setter was bypassed
                // above.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = (sbyte)0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = (sbyte)0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = (sbyte)0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = (sbyte)0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = (sbyte)0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = (sbyte)0;

                // One bump covers the whole reset, since the gain setters do not change newTaskID
                // themselves.
                this.newTaskID++;

                // Re-announcing these makes bound controls re-read the zeroed active bank;
                // BackSpeed is not included in this list.
                OnPropertyChanged("MainGain");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
                          
            }
        }

        string _TTTT;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the new string equals
        /// the old one.
        /// </summary>
        public string TTTT
        {
            get
            {
                return _TTTT;
            }
            set
            {
                _TTTT = value;
                OnPropertyChanged("TTTT");
            }
        }
    }
}
