/*
 * Binds the EQ lighting settings in NavigationViewModel.Instance.mixButtom.eq to the page and
 * packs them into device reports. Setters store into that shared record and bump newTaskID on a
 * change. The speed and gain setters also mirror the value into the fastConnList entry at
 * conn_index whenever it is not -1. PageCmd_Execute handles OPEN, CLOSE, opening the Windows sound
 * settings, and a reset of speeds and spectrum gains to defaults. Unloading the page resets mre.
 * PageThread_Proc writes columns 0 to 15 of the next row in the connected device's send ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65 {
    public class MB_EqViewModel : ViewModelBase {
        static MB_EqViewModel instance;
        /// <summary>
        /// Creates the instance lazily on first read. The setter can replace it, and assigning null
        /// makes the next read build a fresh one.
        /// </summary>
        public static MB_EqViewModel Instance {
            get {
                if (instance == null)
                    instance = new MB_EqViewModel();
                return instance;
            }
            set {
                instance = value;
            }
        }
        #region EQ

        /// <summary>
        /// EqMode and EqButtomMode are stored only in the model and sent in report bytes 7 and 8.
        /// Unlike the speed and gain properties below, they are not mirrored into fastConnList.
        /// </summary>
        public byte EqMode {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value) {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
                }
            }
        }

        public byte EqButtomMode {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value) {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
        // 按键流水灯速度
        public ushort StreamSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            // The model value and newTaskID change only for a new value. The mirror into the
            // connected fastConnList entry is compared on its own, so it is brought into line even
            // when the model already held the value.
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value) {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        // 特效速度
        public ushort SpecSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            // Mirrors into the entry's eq_spec_style field, which EQ_EXT_RESET also fills with the
            // spec speed default of 1500.
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        public sbyte MainGain {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.main_gain;
            }
            // MainGain and the six SpecGain properties are sbyte, so they range from -128 to 127.
            // MainGain mirrors into main_gain, and SpecGain1 to SpecGain6 map in order to
            // spec_gain[0] to spec_gain[5].
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value) {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        public sbyte SpecGain1 {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }
        public sbyte SpecGain2 {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
        public sbyte SpecGain3 {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
        public sbyte SpecGain4 {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        public sbyte SpecGain5 {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        public sbyte SpecGain6 {
            get {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value) {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// mre is reset here on unload. CLOSE below only clears IsEnabled.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter) {
            // Parsing ignores case. A name outside MB_EqPageCmd throws, and a parameter that is
            // not a string fails the cast.
            MB_EqPageCmd commandType = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (commandType) {
                case MB_EqPageCmd.OPEN:
                    // tPage stays set after the first OPEN, so later OPENs only set mre, switch
                    // MB_Mode and bump newTaskID.
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ; // EQ模式
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE: {
                        try {
                            // Opens the Windows Sound control panel through control.exe. Any
                            // exception while starting it is caught and shown as a message box
                            // instead of propagating.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("control.exe", "/name Microsoft.Sound"));
                        } catch {
                            MessageBox.Show("不支持此系统版本。");
                        }
                    }
                    break;
                case MB_EqPageCmd.CLOSE: {
                        // Only IsEnabled changes here; mre keeps its state until
                        // UnloadedCmd_Execute runs.
                        IsEnabled = false;
                    }
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET: {
                        EQ_EXT_RESET();
                    }
                    break;
            }
        }
        public override void PageThread_Proc() {
            // When conn_index is -1 no row is written and writeAddr does not move.
            if ((NavigationViewModel.Instance.conn_index != -1)) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;  // 功能码
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 copies mixButtom.mode as it stands when the row is built.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Columns are filled out of index order, but every column from 0 to 15 is set on
                // each call.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.EqButtomMode;
                // Both speeds go out low byte first. Stream speed 12000 (0x2EE0) gives 0xE0 in
                // byte 3 and 0x2E in byte 4, and spec speed 1500 (0x05DC) gives 0xDC in byte 5 and
                // 0x05 in byte 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(this.StreamSpeed); // 流水灯速度 
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed >> 8);  // 流水灯速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.SpecSpeed); // 特效速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.SpecSpeed >> 8);  // 特效速度
                // Casting sbyte to byte keeps the two's-complement bit pattern, so a gain of -10
                // goes out as 0xF6 (246) and a gain of 5 as 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(this.MainGain);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(this.SpecGain1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(this.SpecGain2);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(this.SpecGain3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(this.SpecGain4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(this.SpecGain5);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(this.SpecGain6);
                // The increment followed by % 512 makes the buffer a 512-row ring, so after row
                // 511 the next report lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Restores defaults only while a device is connected; with conn_index at -1 it returns
        /// without touching even the model. It writes the fields directly rather than through the
        /// setters, so newTaskID is bumped once for the whole batch, and EqMode, EqButtomMode and
        /// MainGain keep their values.
        /// </summary>
        private void EQ_EXT_RESET() {
            if ((NavigationViewModel.Instance.conn_index != -1)) {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;
                // The mirror gets the same defaults. The gains are copied from the model after the
                // model is set, so both hold -10 followed by five zeros.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                // Because the setters were bypassed, bound controls would keep showing the old
                // values. These notifications make them reread the eight properties through their
                // getters.
                newTaskID++;
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }
        }
        // 测试代码
        string _TTTT;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public string TTTT { get { return _TTTT; } set { _TTTT = value; OnPropertyChanged("TTTT"); } }
    }
}
