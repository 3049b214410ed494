/*
 * Exposes equalizer settings as bindable properties whose storage lives in
 * NavigationViewModel.Instance, with modes and speeds in mixButtom.eq and gains in eqGainData.
 * SpecSpeed picks which of two stored gain rows MainGain and SpecGain1 to SpecGain6 read and
 * write: 1 selects row 0 and any other value row 1. Most setters also copy their value into the
 * active fastConnList entry when conn_index is not -1, and increment newTaskID when the shared
 * value changes. The OPEN command, also reached on load, starts the page thread once and enables
 * the page, and PageThread_Proc packs every setting into the next row of that connection's send
 * ring.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U87;
using RenraDex.Keyboard.Views;
using System;
using System.Diagnostics;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.U87 {
    public class MB_EqViewModel : ViewModelBase {
        private static MB_EqViewModel _instance;

        /// <summary>
        /// Empty because all state lives in NavigationViewModel.Instance and MixEQ.Instance; the
        /// only per-object data is _testValue.
        /// </summary>
        public MB_EqViewModel() {
        }

        /// <summary>
        /// Lazily creates the shared instance on first read; the setter lets another object take
        /// its place for every later read.
        /// </summary>
        public static MB_EqViewModel Instance {
            get {
                if (_instance == null) {
                    _instance = new MB_EqViewModel();
                }
                return _instance;
            }
            set {
                _instance = value;
            }
        }


        public byte EqMode {
            get {

                return NavigationViewModel.Instance.mixButtom.eq.mode;

            }
            set {
                // Assigning the current mode changes nothing at all, not even the connection's
                // spec_count.
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value) {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;

                    // With a connection, mode 2 sets spec_count to 18 and any other mode to 6, so
                    // 0 gives 6. Without one, only the shared mode is stored.
                    if (NavigationViewModel.Instance.conn_index != -1) {
                        if (value == 2) {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 18;
                        }
                        else {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                        }
                    }                    
                }
            }
        }
        public byte EqButtomMode {
            get {

                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;

            }
            set {
                // Stored and counted only when it differs; it has no connection copy and reaches
                // the device only through byte 9 of the send record.
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value) {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
        public ushort StreamSpeed {
            get {

                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value) {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }

                // The connection's eq_stream_speed is synced on every assignment, even when the
                // shared value is unchanged, so assigning the current value still brings a
                // differing connection copy into line; only a real change increments newTaskID.
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        /// <summary>
        /// spec_speed selects the gain row: 1 uses row 0, and 2 or any other value uses row 1.
        /// STYLE_DYANMIC sets 1 and STYLE_SLOW sets 2.
        /// </summary>
        public ushort SpecSpeed {
            get {

                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value) {
                    // The new value must be stored before the self-assignments below. Each gain
                    // getter then reads the newly selected row, and its setter writes that value
                    // back unchanged but copies it into the connection's main_gain or spec_gain,
                    // so the connection follows the new row. Storing it later would copy the old
                    // row instead.
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;

                    //更新全部数据
                    MainGain = MainGain;
                    SpecGain1 = SpecGain1;
                    SpecGain2 = SpecGain2;
                    SpecGain3 = SpecGain3;
                    SpecGain4 = SpecGain4;
                    SpecGain5 = SpecGain5;
                    SpecGain6 = SpecGain6;

                    // The self-assignments change no stored value and the gain setters never call
                    // OnPropertyChanged, so bindings are told here that every gain may now show a
                    // different row.
                    OnPropertyChanged("MainGain");
                    OnPropertyChanged("SpecGain1");
                    OnPropertyChanged("SpecGain2");
                    OnPropertyChanged("SpecGain3");
                    OnPropertyChanged("SpecGain4");
                    OnPropertyChanged("SpecGain5");
                    OnPropertyChanged("SpecGain6");

                    newTaskID++;
                }

                // As with StreamSpeed, the connection's eq_spec_style is synced on every
                // assignment, changed or not.
                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        /// <summary>
        /// Both accessors index main_gain by spec_speed (1 gives index 0, else 1). The setter
        /// increments newTaskID only when the selected entry changes, but it always copies the
        /// value into the connection's main_gain.
        /// </summary>
        public sbyte MainGain {
            get {

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.main_gain[0];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.main_gain[1];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[0] != value) {
                        NavigationViewModel.Instance.eqGainData.main_gain[0] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[1] != value) {
                        NavigationViewModel.Instance.eqGainData.main_gain[1] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }               
            }
        }
        /// <summary>
        /// SpecGain1 to SpecGain6 repeat the MainGain pattern for bands 0 to 5:
        /// eqGainData.gain[row, band], with row 0 when spec_speed is 1 and row 1 otherwise,
        /// mirrored to spec_gain[band]. For example, with spec_speed 2, setting SpecGain3 to -4
        /// writes gain[1, 2] and spec_gain[2].
        /// </summary>
        public sbyte SpecGain1 {
            get {

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 0];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 0];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 0] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[0, 0] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 0] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[1, 0] = value;
                        newTaskID++;
                    }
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

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 1];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 1];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 1] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[0, 1] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 1] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[1, 1] = value;
                        newTaskID++;
                    }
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

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 2];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 2];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 2] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[0, 2] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 2] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[1, 2] = value;
                        newTaskID++;
                    }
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

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 3];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 3];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 3] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[0, 3] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 3] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[1, 3] = value;
                        newTaskID++;
                    }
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

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 4];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 4];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 4] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[0, 4] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 4] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[1, 4] = value;
                        newTaskID++;
                    }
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

                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 5];
                }
                else {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 5];
                }

            }
            set {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1) {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 5] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[0, 5] = value;
                        newTaskID++;
                    }
                }
                else {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 5] != value) {
                        NavigationViewModel.Instance.eqGainData.gain[1, 5] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1) {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Read and write invert MixEQ.Instance._is_device_manual, with no change event and
        /// no newTaskID bump.
        /// </summary>
        public bool IsSoundDeviceAuto {
            get {
                return !MixEQ.Instance._is_device_manual;
            }
            set {
                MixEQ.Instance._is_device_manual = !value;
            }
        }
        /// <summary>
        /// Loading the view opens the page through the same command path the view can call.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Unloading only resets mre and leaves IsEnabled and MB_Mode as they were, while CLOSE
        /// clears IsEnabled but leaves mre set.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter) {
            // The parameter must be a string naming an MB_EqPageCmd member, matched
            // case-insensitively; other input throws, either from the cast or from Enum.Parse.
            MB_EqPageCmd cmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (cmd) {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so reopening does not
                    // call it again.
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The mode is set to 1 here, and the page thread always sends 1 in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    // newTaskID is incremented even though no setting changed, so opening counts
                    // as a change just like a setter would.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try {
                        // Opens the Windows Sound control panel on its Recording tab (mmsys.cpl
                        // page index 1); any failure to start it is reported only by a message
                        // box.
                        Process.Start(new ProcessStartInfo("control.exe", "mmsys.cpl,,1"));
                    }
                    catch {
                        MessageBox.Show("Open Error!");
                    }
                    break;
                case MB_EqPageCmd.STYLE_DYANMIC:
                    // Both style commands go through the SpecSpeed setter, so they switch gain
                    // rows and resync the connection; choosing the style already active still
                    // updates eq_spec_style.
                    this.SpecSpeed = 1;
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    this.SpecSpeed = 2;
                    break;
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    Reset();
                    break;
            }
        }
        public override void PageThread_Proc() {
            // Nothing is queued while conn_index is -1. Each call fills bytes 0 to 16 of row
            // writeAddr, except byte 3: header 8, 5, 1, then mode (8), EqButtomMode (9),
            // StreamSpeed (4 and 5), SpecSpeed (6 and 7), MainGain (10) and the six band gains (11
            // to 16).
            if (NavigationViewModel.Instance.conn_index != -1) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.EqButtomMode;
                // Speeds go out little-endian: a StreamSpeed of 500 (0x01F4) gives byte 4 = 244
                // and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)this.SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(this.SpecSpeed >> 8);
                // Gains are sbyte and cast to byte as two's complement, so -3 is sent as 253 and 5
                // as 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)this.MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)this.SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)this.SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)this.SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)this.SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)this.SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)this.SpecGain6;
                // writeAddr wraps at 512, so rows are reused as a ring: after row 511 the next
                // record lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Acts only with an active connection. It restores stream speed 500 and zeroes the six
        /// band gains of the row spec_speed currently selects; MainGain and the other row are
        /// untouched.
        /// </summary>
        private void Reset() {
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Written directly rather than through StreamSpeed, so this step neither
                // increments newTaskID nor notifies bindings or the connection; all three are
                // handled further down.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                // Going through the setters zeroes the selected row and mirrors each zero into the
                // connection's spec_gain.
                this.SpecGain1 = 0;
                this.SpecGain2 = 0;
                this.SpecGain3 = 0;
                this.SpecGain4 = 0;
                this.SpecGain5 = 0;
                this.SpecGain6 = 0;

                // The connection's stream speed has to be set here because the direct field write
                // above skips the StreamSpeed setter that would copy it.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;

                // A single newTaskID increment covers the whole reset; notifications are raised
                // here because neither the direct write nor the gain setters raise any.
                newTaskID++;
                OnPropertyChanged("StreamSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");
            }            
        }

        /// <summary>
        /// Backing store for TTTT; nothing else in this class reads it.
        /// </summary>
        private string _testValue;
        public string TTTT
        {
            get
            {
                return _testValue;
            }
            set
            {
                // Raises the change notification on every assignment, even when the value is
                // unchanged.
                this._testValue = value;
                OnPropertyChanged("TTTT");
            }
        }
    }
}
