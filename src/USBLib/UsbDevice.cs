namespace USBLib {
    
    using Microsoft.Win32.SafeHandles;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    
    
    /// <summary>
    /// Owns one HID device path: a read stream fed by chained async reads and a write stream
    /// drained by one send thread. Reports are XOR-coded with key tables on both sides.
    /// </summary>
    public class UsbDevice {
        
        /// <summary>
        /// A ring queue of fixed-length reports. Row count is the ring size and row length is
        /// reportLength. The queue is empty when readAddr equals writeAddr, so a ring of N rows
        /// holds at most N-1 pending reports. Writing an Nth report makes writeAddr catch up with
        /// readAddr, and the queue then reads as empty.
        /// </summary>
        public struct DataBuffer {
            
            public int writeAddr;
            
            public int readAddr;
            
            public byte[,] data;
        }
        
        private UsbDevice.Mode connMode;
        
        private IntPtr notifyHandle;
        
        private System.IO.FileStream writeStream;
        
        private System.IO.FileStream readStream;
        
        private SafeFileHandle writeHandle;
        
        private SafeFileHandle readHandle;
        
        private string deviceName;
        
        private HidDevice hidDevice;
        
        private System.Threading.Thread sendThread;
        
        private System.Threading.Thread initWatchThread;
        
        private int initTimeout;
        
        private uint reportLength;
        
        /// <summary>
        /// Entering INIT arms the init watchdog; any other mode pauses it. The countdown restarts
        /// from zero either way.
        /// </summary>
        public UsbDevice.Mode ConnMode {
            get {
                return connMode;
            }
            set {
                this.connMode = value;
                if ((value == Mode.INIT)) {
                    this.initTimeout = 0;
                    this.initWatchEvent.Set();
                }
                else {
                    this.initWatchEvent.Reset();
                    this.initTimeout = 0;
                }
            }
        }
        
        public string DevPath {
            get {
                return this.devPath;
            }
        }
        
        public event UsbDevice.DataRcvHandler DataReceived;
        
        public event System.EventHandler Disconnected;
        
        [DllImport("msvcrt.dll", EntryPoint="memcpy", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(
                    void* dst, 
                    void* src, 
                    int count);
        
        [DllImport("fft.dll", EntryPoint="a", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi, ExactSpelling=false, PreserveSig=true, SetLastError=true)]
        private static extern unsafe void SeedKeys(byte* p0);
        
        [DllImport("fft.dll", EntryPoint="b", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi, ExactSpelling=false, PreserveSig=true, SetLastError=true)]
        private static extern unsafe int CheckSendReport(
                    byte* ramAddr, 
                    uint len);
        
        [DllImport("fft.dll", EntryPoint="c", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi, ExactSpelling=false, PreserveSig=true, SetLastError=true)]
        private static extern unsafe int CheckRcvReport(
                    byte* p0, 
                    uint p1);
        
        [DllImport("ntdll.dll", EntryPoint="NtSetTimerResolution", SetLastError=true)]
        private static extern int NtSetTimerResolution(
                    uint p0, 
                    bool p1, 
                    out uint p2);
        
        private System.Threading.ManualResetEvent initWatchEvent = new System.Threading.ManualResetEvent(false);
        
        // KEY_PLACEHOLDER: receive key table, 512 bytes
        private byte[] rcvKey = new byte[512];
        
        // KEY_PLACEHOLDER: send key table, 512 bytes
        private byte[] sendKey = new byte[512];
        
        // KEY_PLACEHOLDER: receive key, 20 bytes
        private byte[] rcvKey20 = new byte[20];
        
        // KEY_PLACEHOLDER: send key, 20 bytes
        private byte[] sendKey20 = new byte[20];
        
        public byte[] driver_off_cmd = new byte[] {
                8,
                226,
                255};
        
        public bool isFirstRcv = true;
        
        private byte keySyncCmd = 8;
        
        public const int HID_BUF_LENGTH = 512;
        
        public const int EQ_SEND_BUF_LENGTH = 64;
        
        public const int NAVI_SEND_BUF_LENGTH = 8;
        
        public const int WATCH_DOG_BUF_LENGTH = 8;
        
        public const int SYNC_SEND_BUF_LENGTH = 16;
        
        public const int MINI_HOOK_BUF_LENGTH = 8;
        
        public const int ASSOCIATE_BUF_LENGTH = 4;
        
        private byte[] initReport;
        
        public UsbDevice.DataBuffer sendBuf;
        
        public UsbDevice.DataBuffer eqSendBuf;
        
        public UsbDevice.DataBuffer naviSendBuf;
        
        public UsbDevice.DataBuffer watchDogBuf;
        
        public UsbDevice.DataBuffer syncCmdBuf;
        
        public UsbDevice.DataBuffer syncFrameBuf;
        
        public UsbDevice.DataBuffer associateBuf;
        
        public UsbDevice.DataBuffer miniHookBuf;
        
        public byte[] rcvBuf;
        
        private uint rcvKeyIndex;
        
        private uint sendKeyIndex;
        
        public uint encodeIndex;
        
        public uint infectIndex;
        
        public bool IsDetected;
        
        public bool IsConnected;
        
        public int win7_conn_detect_count = 2;
        
        public string[,] old_dev_list = new string[,] {
                {
                        ObfuscatorRuntime.HiddenStrings.Get(1172),
                        ObfuscatorRuntime.HiddenStrings.Get(1192),
                        ObfuscatorRuntime.HiddenStrings.Get(1212)},
                {
                        ObfuscatorRuntime.HiddenStrings.Get(1172),
                        ObfuscatorRuntime.HiddenStrings.Get(1226),
                        ""},
                {
                        ObfuscatorRuntime.HiddenStrings.Get(1172),
                        ObfuscatorRuntime.HiddenStrings.Get(1246),
                        ObfuscatorRuntime.HiddenStrings.Get(1266)},
                {
                        ObfuscatorRuntime.HiddenStrings.Get(1172),
                        ObfuscatorRuntime.HiddenStrings.Get(1280),
                        ""},
                {
                        ObfuscatorRuntime.HiddenStrings.Get(1300),
                        ObfuscatorRuntime.HiddenStrings.Get(1312),
                        ObfuscatorRuntime.HiddenStrings.Get(1332)},
                {
                        "",
                        ObfuscatorRuntime.HiddenStrings.Get(1346),
                        ObfuscatorRuntime.HiddenStrings.Get(1332)},
                {
                        ObfuscatorRuntime.HiddenStrings.Get(1300),
                        ObfuscatorRuntime.HiddenStrings.Get(1366),
                        ObfuscatorRuntime.HiddenStrings.Get(1332)}};
        
        private System.Threading.ManualResetEvent detectEvent = new System.Threading.ManualResetEvent(false);
        
        private string devPath;
        
        private System.Random sendRandom = new System.Random();
        
        private System.Threading.ManualResetEvent connDetectEvent = new System.Threading.ManualResetEvent(false);
        
        private bool isOldDevice;
        
        private byte reportId;
        
        private ushort quitCount;
        
        private byte[] outReport;
        
        public UsbDevice(IntPtr handle, string dev_path, string report_id, UsbDevice.DataRcvHandler rcv_handler, System.EventHandler disconn_handler, out bool is_success) {
            // Set before StartInitWatch so the watchdog thread starts paused (DEFAULT resets
            // initWatchEvent).
            this.ConnMode = UsbDevice.Mode.DEFAULT;
            this.StartInitWatch();
            this.isOldDevice = false;
            // A path is an old device when it contains both the first and second entry of any row.
            // Rows with an empty entry match on the other entry alone, because every string
            // contains "".
            for (uint i = 0; (i < this.old_dev_list.GetLength(0)); i = (i + 1)) {
                if ((dev_path.Contains(this.old_dev_list[i, 0]) 
                            && dev_path.Contains(this.old_dev_list[i, 1]))) {
                    this.isOldDevice = true;
                    break;
                }
            }
            // Convert.ToByte throws on text that is not a number from 0 to 255. The constructor
            // does not catch this.
            this.reportId = Convert.ToByte(report_id);
            this.DataReceived = (UsbDevice.DataRcvHandler)Delegate.Combine(this.DataReceived, rcv_handler);
            this.Disconnected = ((System.EventHandler)(Delegate.Combine(this.Disconnected, disconn_handler)));
            is_success = this.Connect(handle, dev_path);
        }
        
        /// <summary>
        /// Returns true only when the probe handle opened, its attributes were read, and
        /// registration returned true. Reading or writing still depends on the later report-length
        /// checks, which do not change the result.
        /// </summary>
        public bool Connect(IntPtr handle, string dev_path) {
            this.devPath = dev_path;
            bool result_flag = false;
            SafeFileHandle sfh_2 = null;
            bool flag_3 = false;
            if ((dev_path != null)) {
                this.hidDevice = new HidDevice();
                // The probe handle asks for no read/write access. It only queries attributes and
                // capabilities and is closed before the real handles are opened.
                sfh_2 = NativeFileMethods.CreateFile(dev_path, 0u, 3, System.IntPtr.Zero, 3, 0, 0);
                if (!(sfh_2.IsInvalid)) {
                    this.hidDevice.Attributes.Size = System.Runtime.InteropServices.Marshal.SizeOf<HidDevice.HIDD_ATTRIBUTES>(this.hidDevice.Attributes);
                    result_flag = HidDevice.GetAttributes(sfh_2, ref this.hidDevice.Attributes);
                    if (result_flag) {
                        flag_3 = true;
                    }
                    else {
                        flag_3 = false;
                        // Close and Dispose run on this failure path only. On success the handle
                        // is kept until the capabilities below are read.
                        sfh_2.Close();
                        sfh_2.Dispose();
                    }
                }
            }
            if (flag_3) {
                result_flag = DeviceManagement.Instance.RegisterForDeviceNotifications(dev_path, handle, DeviceManagement.Instance.hidGuid, ref this.notifyHandle);
                // Capabilities must be read from the probe handle before it is closed on the next
                // line.
                this.hidDevice.Capabilities = this.hidDevice.GetDeviceCapabilities(sfh_2);
                sfh_2.Close();
                sfh_2.Dispose();
                if (result_flag) {
                    this.deviceName = this.hidDevice.FormatCapabilities((this.hidDevice.Capabilities)); 
                    // Read and write use separate handles, each opened for generic read and write
                    // access (0xC0000000).
                    this.writeHandle = 
                            NativeFileMethods.CreateFile(dev_path, 0xC0000000, 3, System.IntPtr.Zero, 3, 0, 0);
                    this.readHandle = 
                            NativeFileMethods.CreateFile(dev_path, 0xC0000000, 3, System.IntPtr.Zero, 3, 0, 0);
                    if (((this.readHandle.IsInvalid || this.writeHandle.IsInvalid))) {
                        // If either handle fails to open, both are released and Connect returns
                        // false.
                        this.writeHandle.Dispose();
                        this.readHandle.Dispose();
                        this.writeHandle = null;
                        this.readHandle = null;
                        result_flag = false;
                    }
                    else {
                        hidDevice.InitializeHandle(writeHandle);
                        hidDevice.InitializeHandle(readHandle);
                        // Indexes are reset before the ring arrays are allocated further down. Any
                        // enqueue call that checks data for null stays a no-op until then.
                        this.sendBuf.readAddr = (this.sendBuf.writeAddr = 0);
                        this.naviSendBuf.readAddr = (this.naviSendBuf.writeAddr = 0);
                        this.eqSendBuf.readAddr = (this.eqSendBuf.writeAddr = 0);
                        this.watchDogBuf.readAddr = (this.watchDogBuf.writeAddr = 0);
                        this.syncCmdBuf.readAddr = (this.syncCmdBuf.writeAddr = 0);
                        this.syncFrameBuf.readAddr = (this.syncFrameBuf.writeAddr = 0);
                        this.associateBuf.readAddr = (this.associateBuf.writeAddr = 0);
                        this.miniHookBuf.readAddr = (this.miniHookBuf.writeAddr = 0);
                        // The input buffer is the full input report length, including the
                        // report-ID byte at index 0. Decoding therefore starts at index 1.
                        if ((this.hidDevice.Capabilities.InputReportByteLength > 0)) {
                            this.rcvBuf = new byte[this.hidDevice.Capabilities.InputReportByteLength];
                            this.readStream = new System.IO.FileStream(readHandle, FileAccess.Read, hidDevice.Capabilities.InputReportByteLength, false);
                            if (readStream.CanRead) {
                                // Input reports of 62 bytes or more use the long-report decoders;
                                // shorter ones use the fixed 20-byte table.
                                if ((hidDevice.Capabilities.InputReportByteLength >= 62)) {
                                    if ((this.isOldDevice == true)) {
                                        this.readStream.BeginRead(this.rcvBuf, 0, this.rcvBuf.Length, new AsyncCallback(GetInputReportData_Old), this.rcvBuf);
                                    }
                                    else {
                                        this.readStream.BeginRead(this.rcvBuf, 0, this.rcvBuf.Length, new AsyncCallback(GetInputReportData_IAP), this.rcvBuf);
                                    }
                                }
                                else {
                                    this.readStream.BeginRead(this.rcvBuf, 0, this.rcvBuf.Length, new AsyncCallback(GetInputReportData20), this.rcvBuf);
                                }
                            }
                        }
                        if ((hidDevice.Capabilities.OutputReportByteLength > 0)) {
                            this.outReport = new byte[hidDevice.Capabilities.OutputReportByteLength];
                            // reportLength excludes the report-ID byte. For example, a 64-byte
                            // output report gives reportLength 63, and every ring row holds 63
                            // payload bytes.
                            this.reportLength = (uint)(hidDevice.Capabilities.OutputReportByteLength - 1);
                            this.initReport = new byte[this.reportLength];
                            this.sendBuf.data = new byte[UsbDevice.HID_BUF_LENGTH, this.reportLength];
                            this.eqSendBuf.data = new byte[UsbDevice.EQ_SEND_BUF_LENGTH, this.reportLength];
                            this.naviSendBuf.data = new byte[UsbDevice.NAVI_SEND_BUF_LENGTH, this.reportLength];
                            this.watchDogBuf.data = new byte[UsbDevice.WATCH_DOG_BUF_LENGTH, this.reportLength];
                            this.syncCmdBuf.data = new byte[UsbDevice.SYNC_SEND_BUF_LENGTH, this.reportLength];
                            this.syncFrameBuf.data = new byte[UsbDevice.SYNC_SEND_BUF_LENGTH, this.reportLength];
                            this.associateBuf.data = new byte[UsbDevice.ASSOCIATE_BUF_LENGTH, this.reportLength];
                            this.miniHookBuf.data = new byte[UsbDevice.MINI_HOOK_BUF_LENGTH, this.reportLength];
                            this.writeStream = new System.IO.FileStream(this.writeHandle, FileAccess.Write, this.hidDevice.Capabilities.OutputReportByteLength, false);
                            if (this.writeStream.CanWrite) {
                                // A long-report device that is not in the old list gets no send
                                // thread. Only IAP_SendData writes to it.
                                if ((this.hidDevice.Capabilities.OutputReportByteLength >= 62)) {
                                    if ((this.isOldDevice == true)) {
                                        this.SendThreadInit();
                                    }
                                }
                                else {
                                    this.SendThreadInit20();
                                }
                                this.IsDetected = true;
                                // Releases every thread and callback blocked on detectEvent. It
                                // must come after the rings and write stream exist, because
                                // SendLoop reads them as soon as it wakes.
                                this.detectEvent.Set();
                                if ((this.hidDevice.Capabilities.OutputReportByteLength >= 62)) {
                                    if ((this.isOldDevice == true)) {
                                        this.IsConnected = true;
                                    }
                                }
                                else {
                                    // Short-report devices start unconnected. The connection probe
                                    // thread marks them connected once the device answers with
                                    // report type 1.
                                    this.IsConnected = false;
                                    this.dev_conn_init();
                                    this.connDetectEvent.Set();
                                }
                            }
                        }
                    }
                }
            }
            if ((!(flag_3) || !(result_flag))) {
                return false;
            }
            return true;
        }
        
        public virtual void SendThreadInit() {
            // Highest priority with a 2 ms sleep per pass keeps queued reports moving. Being a
            // background thread, it never keeps the process alive.
            this.sendThread = new System.Threading.Thread(SendLoop);
            this.sendThread.Priority = System.Threading.ThreadPriority.Highest;
            this.sendThread.IsBackground = true;
            this.sendThread.Start();
        }
        
        public virtual void SendThreadInit20() {
            this.sendThread = new System.Threading.Thread(SendLoop20);
            this.sendThread.Priority = System.Threading.ThreadPriority.Highest;
            this.sendThread.IsBackground = true;
            this.sendThread.Start();
        }
        
        /// <summary>
        /// Decodes long reports for old devices and then re-arms the next read. Runs under
        /// lock(this), so it never overlaps ConnDetectLoop's disconnect.
        /// </summary>
        public virtual unsafe void GetInputReportData_Old(IAsyncResult ar) {
            lock (this) {
                // Blocks until Connect has signalled detection. After a disconnect IsDetected is
                // false, so the read chain simply stops.
                this.detectEvent.WaitOne();
                if (IsDetected) {
                    try {
                        this.readStream.EndRead(ar);
                        bool flag_1 = false;
                        // In INIT, a report whose bytes 2..8 hold this exact header is the
                        // key-seeding report. Every other report goes through the rolling receive
                        // key.
                        if ((((((((ConnMode == Mode.INIT) 
                                        && (this.rcvBuf[2] == 0)) 
                                        && (this.rcvBuf[3] == 0)) 
                                        && (this.rcvBuf[4] == 1)) 
                                        && (this.rcvBuf[5] == 0)) 
                                        && (this.rcvBuf[6] == 1)) 
                                        && (this.rcvBuf[7] == 0)) 
                                        && (this.rcvBuf[8] == 56)) {
                            flag_1 = true;
                        }
                        if (flag_1) {
                            // Seeding reports are decoded with a fixed window of rcvKey starting
                            // at offset 34. For i from 9, index i+34 reaches 511 when the buffer
                            // is 478 bytes long. Longer buffers would run past the 512-byte table.
                            for (int i = 9; (i < this.rcvBuf.Length); i = (i + 1)) {
                                this.rcvBuf[i] = (byte)(this.rcvBuf[i] ^ this.rcvKey[((i + 35) 
                                                    - 1)]);
                            }
                            fixed (byte* ptr = &(this.rcvBuf[1])) {
                                try {
                                    // The seed block starts 40 bytes after rcvBuf[1], which is
                                    // rcvBuf[40]. The two 32-bit words at +4 and +8 are XORed into
                                    // the receive and send indexes.
                                    byte* p1 = (ptr + 39);
                                    SeedKeys(p1);
                                    uint num_1 = *((uint*)(p1 + 4));
                                    this.rcvKeyIndex = (this.rcvKeyIndex ^ num_1);
                                    this.sendKeyIndex = (this.sendKeyIndex ^ *((uint*)(p1 + 8)));
                                    // The modulus keeps index + reportLength inside the table.
                                    // With reportLength 63 the index stays in 0..448, so reading
                                    // 63 consecutive bytes ends at 511 at most.
                                    this.rcvKeyIndex = (this.rcvKeyIndex 
                                            % (((uint)(this.rcvKey.Length)) 
                                            - this.reportLength));
                                    this.sendKeyIndex = (this.sendKeyIndex 
                                            % (((uint)(this.sendKey.Length)) 
                                            - this.reportLength));
                                }
                                catch (Exception) {
                                    System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(1386));
                                    Process.GetCurrentProcess().Kill();
                                }
                            }
                        }
                        else {
                            // The rolling key advances one byte per decoded byte. The sender must
                            // advance its copy by the same count to stay in step.
                            for (int i = 1; (i < this.rcvBuf.Length); i = (i + 1)) {
                                this.rcvBuf[i] = (byte)(this.rcvBuf[i] ^ this.rcvKey[((int)(this.rcvKeyIndex))]);
                                this.rcvKeyIndex = (this.rcvKeyIndex + 1);
                            }
                            // Applied after the loop, so the index can reach 448 + 63 = 511 during
                            // the loop but never goes past it.
                            this.rcvKeyIndex = (this.rcvKeyIndex 
                                    % (((uint)(this.rcvKey.Length)) 
                                    - this.reportLength));
                            fixed (byte* ptr_1 = &(this.rcvBuf[1])) {
                                // A nonzero check result ends the process.
                                if ((CheckRcvReport(ptr_1, this.reportLength) != 0)) {
                                    System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(1386));
                                    Process.GetCurrentProcess().Kill();
                                }
                            }
                        }
                        // Each report received during INIT answers with a random report whose
                        // first byte is 4, and resets the watchdog countdown.
                        if ((this.ConnMode == Mode.INIT)) {
                            this.initTimeout = 0;
                            // initReport has reportLength bytes, matching one ring row exactly.
                            new System.Random().NextBytes(this.initReport);
                            this.initReport[0] = 4;
                            for (int j = 0; (j < (this.reportLength)); j = (j + 1)) {
                                this.sendBuf.data[this.sendBuf.writeAddr, j] = this.initReport[j];
                            }
                            this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                            this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
                        }
                        // Handlers receive the shared rcvBuf by ref. Its contents are overwritten
                        // by the next read, which is re-armed right after this call.
                        if ((this.DataReceived != null)) {
                            this.DataReceived(devPath, ref rcvBuf);
                        }
                        // Re-arming with the same callback keeps exactly one read outstanding. If
                        // any step above throws, the chain ends and the device is disconnected.
                        this.readStream.BeginRead(this.rcvBuf, 0, ((int)(hidDevice.Capabilities.InputReportByteLength)), new AsyncCallback(GetInputReportData_Old), (this.rcvBuf));
                    }
                    catch (Exception) {
                        // Disconnected is raised before Disconnect, because Disconnect clears both
                        // events.
                        if ((this.Disconnected != null)) {
                            this.Disconnected(this, new System.EventArgs());
                        }
                        this.Disconnect(ObfuscatorRuntime.HiddenStrings.Get(1086));
                    }
                }
            }
        }
        
        /// <summary>
        /// Decodes long reports for devices that are not in the old list, using the rolling receive
        /// key only. There is no seeding or check step here.
        /// </summary>
        public virtual void GetInputReportData_IAP(IAsyncResult ar) {
            lock (this) {
                this.detectEvent.WaitOne();
                if (IsDetected) {
                    try {
                        this.readStream.EndRead(ar);
                        for (int i = 1; (i < this.rcvBuf.Length); i = (i + 1)) {
                            this.rcvBuf[i] = (byte)(this.rcvBuf[i] ^ this.rcvKey[((int)(this.rcvKeyIndex))]);
                            this.rcvKeyIndex = (this.rcvKeyIndex + 1);
                        }
                        this.rcvKeyIndex = (this.rcvKeyIndex 
                                % (((uint)(this.rcvKey.Length)) 
                                - this.reportLength));
                        if ((this.DataReceived != null)) {
                            this.DataReceived(devPath, ref rcvBuf);
                        }
                        this.readStream.BeginRead(this.rcvBuf, 0, ((int)(hidDevice.Capabilities.InputReportByteLength)), new AsyncCallback(GetInputReportData_IAP), (this.rcvBuf));
                    }
                    catch (Exception) {
                        if ((this.Disconnected != null)) {
                            this.Disconnected(this, new System.EventArgs());
                        }
                        this.Disconnect(ObfuscatorRuntime.HiddenStrings.Get(1086));
                    }
                }
            }
        }
        
        public virtual void GetInputReportData20(IAsyncResult ar) {
            lock (this) {
                this.detectEvent.WaitOne();
                if (IsDetected) {
                    try {
                        this.readStream.EndRead(ar);
                        // The 20-byte table covers exactly 20 payload bytes. Any other report
                        // length ends the process.
                        if ((this.reportLength == 20)) {
                            for (int i = 1; (i < this.rcvBuf.Length); i = (i + 1)) {
                                this.rcvBuf[i] = (byte)(this.rcvBuf[i] ^ this.rcvKey20[(i - 1)]);
                            }
                        }
                        else {
                            System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(1430));
                            Process.GetCurrentProcess().Kill();
                        }
                        if ((this.ConnMode == Mode.INIT)) {
                            this.initTimeout = 0;
                            new System.Random().NextBytes(this.initReport);
                            this.initReport[0] = 4;
                            for (int j = 0; (j < (this.reportLength)); j = (j + 1)) {
                                this.sendBuf.data[this.sendBuf.writeAddr, j] = this.initReport[j];
                            }
                            this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                            this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
                        }
                        // Report type 1 is the connection reply. It is consumed here, refills the
                        // Win7 miss counter to 2, and is never passed to DataReceived.
                        if ((this.rcvBuf[1] == 1)) {
                            this.IsConnected = true;
                            this.win7_conn_detect_count = 2; 
                        }
                        else {
                            // Type 2 with 253 or 254 lowers or raises the shared pause level,
                            // which WriteReport20 checks before every write. These reports are
                            // still passed on to the handlers.
                            if ((((this.rcvBuf[1] == 2) 
                                        && (this.rcvBuf[2] == 253)))) {
                                RenraDex.MainWindowViewModel.Instance.hid_pause_level--;
                            }
                            if ((((this.rcvBuf[1] == 2) 
                                        && (this.rcvBuf[2] == 254)))) {
                                RenraDex.MainWindowViewModel.Instance.hid_pause_level++;
                            }
                            if ((this.DataReceived != null)) {
                                this.DataReceived(devPath, ref rcvBuf);
                            }
                        }
                        this.readStream.BeginRead(this.rcvBuf, 0, ((int)(hidDevice.Capabilities.InputReportByteLength)), new AsyncCallback(GetInputReportData20), (this.rcvBuf));
                    }
                    catch (Exception) {
                        if ((this.Disconnected != null)) {
                            this.Disconnected(this, new System.EventArgs());
                        }
                        this.Disconnect(ObfuscatorRuntime.HiddenStrings.Get(1086));
                    }
                }
            }
        }
        
        /// <summary>
        /// Callable from read callbacks, the send path and ConnDetectLoop. The text argument is not
        /// used in the shown body.
        /// </summary>
        public void Disconnect(String s) {
            // Clearing IsDetected first makes SendLoop return on its next pass and stops the read
            // callbacks from re-arming.
            this.IsDetected = false;
            this.IsConnected = false;
            this.devPath = null;
            this.Disconnected = null;
            this.DataReceived = null;
            if ((this.sendThread != null)) {
                // Waits up to 25 × 2 ms (about 50 ms) for the send thread to leave before its
                // streams are closed. If it has not stopped by then, disposal goes ahead anyway.
                uint ms = 0;
                do {
                    ms++;
                    Thread.Sleep(2);
                }
                while (
                            ((this.sendThread.ThreadState != System.Threading.ThreadState.Stopped) 
                            && (ms < 25)));
            }
            // Streams are closed before their handles.
            if (readStream != null) {
                readStream.Close();
                readStream.Dispose();
                readStream = null;
            }
            if (writeStream != null) {
                writeStream.Close();
                writeStream.Dispose();
                writeStream = null;
            }
            if (((this.writeHandle != null) 
                        && !(writeHandle.IsInvalid))) {
                writeHandle.Close();
                writeHandle.Dispose();
                writeHandle = null;
            }
            if (((this.readHandle != null) 
                        && !(readHandle.IsInvalid))) {
                readHandle.Close();
                readHandle.Dispose();
                readHandle = null;
            }
            this.hidDevice = null;
            // Signals the view model to rebuild its device list.
            RenraDex.MainWindowViewModel.Instance.IsDevRefresh = true;
        }
        
        /// <summary>
        /// Sends one report immediately, bypassing the rings and the send key. It copies
        /// outReport.Length - 1 bytes, so data must hold at least that many.
        /// </summary>
        public void IAP_SendData(byte[] data) {
            if (((this.writeHandle != null) 
                        && (!(writeHandle.IsInvalid) 
                        && (this.hidDevice.Capabilities.OutputReportByteLength > 0)))) {
                int len = (this.hidDevice.Capabilities.OutputReportByteLength - 1);
                for (int i = 0; (i < len); i = (i + 1)) {
                    this.outReport[(i + 1)] = data[i];
                }
                try {
                    if ((this.writeStream.CanWrite == true)) {
                        this.outReport[0] = this.reportId;
                        this.detectEvent.WaitOne();
                        this.writeStream.Write(outReport, 0, outReport.Length);
                    }
                }
                catch (Exception) {
                    if ((this.Disconnected != null)) {
                        this.Disconnected(this, new System.EventArgs());
                    }
                    this.Disconnect(ObfuscatorRuntime.HiddenStrings.Get(1092));
                }
            }
        }
        
        /// <summary>
        /// Sends the row at a.readAddr. It returns false only when the write throws; the caller
        /// then leaves its loop and the thread ends.
        /// </summary>
        private unsafe bool WriteReport(ref DataBuffer a) {
            if (((this.writeHandle != null) 
                        && (!(writeHandle.IsInvalid) 
                        && (this.hidDevice.Capabilities.OutputReportByteLength > 0)))) {
                int len = (this.hidDevice.Capabilities.OutputReportByteLength - 1);
                for (int i = 0; (i < len); i = (i + 1)) {
                    this.outReport[(i + 1)] = a.data[a.readAddr, i];
                }
                bool flag_5 = false;
                // A report starting with driver_off_cmd is still sent, then the process ends after
                // a 5 ms pause so the write can reach the device.
                if ((((this.outReport[1] == this.driver_off_cmd[0]) 
                                && (this.outReport[2] == this.driver_off_cmd[1])) 
                                && (this.outReport[3] == this.driver_off_cmd[2]))) {
                    flag_5 = true;
                }
                try {
                    if ((this.writeStream.CanWrite == true)) {
                        this.outReport[0] = this.reportId;
                        // A key-sync report (8, 0, 0) fills bytes 17 onward with random values. It
                        // goes out without the send key, and both key indexes are rebuilt from
                        // those random bytes.
                        if ((((this.outReport[2] == 0x00) 
                                    && ((this.outReport[3] == 0x00) 
                                    && (this.outReport[1] == this.keySyncCmd))))) {
                            Random random = new System.Random();
                            for (int j = 17; (j < this.outReport.Length); j = (j + 1)) {
                                this.outReport[j] = ((byte)(random.Next(0, 256)));
                            }
                            // Receive index = byte24 | byte51<<8 | byte39<<16 | byte17<<24. For
                            // example, bytes 1, 2, 3, 4 give 0x04030201.
                            this.rcvKeyIndex = (((((this.outReport[24] 
                                            + ((uint)(this.outReport[51]) << 8)) 
                                            + ((uint)(this.outReport[39]) << 16)) 
                                            + ((uint)(this.outReport[17]) << 24))));
                            // Send index uses bytes 60, 51 and 44 only, so it is at most 0xFFFFFF.
                            // This read needs an output report of at least 61 bytes.
                            this.sendKeyIndex = ((((this.outReport[60] 
                                            + ((uint)(this.outReport[51]) << 8)) 
                                            + ((uint)(this.outReport[44]) << 16))));
                        }
                        else {
                            fixed (byte* ptr = &(this.outReport[1])) {
                                // Checked on the plain report before encoding. A nonzero result
                                // ends the process.
                                if ((CheckSendReport(ptr, (this.reportLength)) != 0)) {
                                    System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(1386));
                                    Process.GetCurrentProcess().Kill();
                                }
                            }
                            // Encoding also covers the bytes after the payload, up to
                            // outReport.Length - 1 = reportLength bytes. The send index advances
                            // by that same count.
                            for (int j = 1; (j < this.outReport.Length); j = (j + 1)) {
                                this.outReport[j] = (byte)(this.outReport[j] ^ this.sendKey[((int)(this.sendKeyIndex))]);
                                this.sendKeyIndex = (this.sendKeyIndex + 1);
                            }
                            this.sendKeyIndex = (this.sendKeyIndex 
                                    % (((uint)(this.sendKey.Length)) 
                                    - this.reportLength));
                        }
                        this.detectEvent.WaitOne();
                        this.writeStream.Write(outReport, 0, outReport.Length);
                    }
                    if (flag_5) {
                        Thread.Sleep(5);
                        Process.GetCurrentProcess().Kill();
                    }
                }
                catch (Exception) {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Short-report variant. It uses the fixed 20-byte send table and honours the shared pause
        /// level.
        /// </summary>
        private bool WriteReport20(ref DataBuffer a) {
            if (((this.writeHandle != null) 
                        && (!(writeHandle.IsInvalid) 
                        && (this.hidDevice.Capabilities.OutputReportByteLength > 0)))) {
                int len = (this.hidDevice.Capabilities.OutputReportByteLength - 1);

                for (int i = 0; (i < len); i = (i + 1)) {
                    this.outReport[(i + 1)] = a.data[a.readAddr, i];
                }

                bool flag_5 = false;
                if ((((this.outReport[1] == this.driver_off_cmd[0]) 
                                && (this.outReport[2] == this.driver_off_cmd[1])) 
                                && (this.outReport[3] == this.driver_off_cmd[2]))) {
                    flag_5 = true;
                }
                bool flag_p = false;
                // A (2, 253) report always gets through, even while paused.
                if ((((this.outReport[1] == 0x02) 
                                && (this.outReport[2] == 253)))) {
                    flag_p = true;
                }

                try {

                    if ((this.writeStream.CanWrite == true)) {
                        this.outReport[0] = this.reportId;
                        for (int j = 1; (j < this.outReport.Length); j = (j + 1)) {
                            // Index j-1 runs 0..outReport.Length-2, so the 20-byte table fits
                            // output reports of up to 21 bytes.
                            this.outReport[j] = (byte)(this.outReport[j] ^ this.sendKey20[(j - 1)]);
                        }

                        this.detectEvent.WaitOne(); 
                        
                        if (RenraDex.MainWindowViewModel.Instance.hid_pause_level == 0 || flag_p)
                        {
                            this.writeStream.Write(outReport, 0, outReport.Length);
                        }
                        else
                        {
                            // A positive pause level shows a message and then blocks this send
                            // thread for good. At level zero, or with a (2, 253) report, the
                            // report is written.
                            if (RenraDex.MainWindowViewModel.Instance.hid_pause_level > 0)
                            {
                                System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(1446));
                                while (true)
                                {
                                }
                            }
                            // A negative pause level drops the report, since the caller still
                            // advances readAddr, and waits 10 ms.
                            System.Threading.Thread.Sleep(10);
                        }

                    }
                    // After a driver-off report the process ends 10 ms later.
                    if (flag_5) {
                        Thread.Sleep(10);
                        Process.GetCurrentProcess().Kill();
                    }
                }
                catch (Exception) {
                    return false;
                }
            }
            return true; 
        }
        
        public void dev_conn_init(){
            // Lowest priority and background: this probe never keeps the process alive.
            new Thread(ConnDetectLoop){
                    Priority = ThreadPriority.Lowest, 
                    IsBackground = true}.Start();
        }
        
        private void StartInitWatch() {
            this.initWatchThread = new System.Threading.Thread(InitWatchLoop);
            this.initWatchThread.Priority = ThreadPriority.Lowest;
            this.initWatchThread.IsBackground = true;
            this.initWatchThread.Start();
        }
        
        /// <summary>
        /// The enqueue helpers do not lock. Each assumes a single writer per ring against the
        /// single send thread.
        /// </summary>
        public void DRV_OFF_HOOK_END_CMD() {
            if (this.IsDetected) {
                // Only the first three bytes are written. The rest of the row keeps whatever an
                // earlier report left in that slot.
                this.sendBuf.data[this.sendBuf.writeAddr, 0] = this.driver_off_cmd[0];
                this.sendBuf.data[this.sendBuf.writeAddr, 1] = this.driver_off_cmd[1];
                this.sendBuf.data[this.sendBuf.writeAddr, 2] = this.driver_off_cmd[2];
                // Wraps at 512: writeAddr 511 becomes 0.
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
            }
            else {
                return;
            }
        }
        
        public void WIN7_CONN_DETECT_CMD() {
            if (this.watchDogBuf.data != null) {
                // Probe report type 1, sent through its own 8-row ring.
                this.watchDogBuf.data[this.watchDogBuf.writeAddr, 0] = 1;
                this.watchDogBuf.writeAddr = (this.watchDogBuf.writeAddr + 1);
                this.watchDogBuf.writeAddr = (this.watchDogBuf.writeAddr % UsbDevice.WATCH_DOG_BUF_LENGTH);
            }
        }
        
        public void FAST_CONN_CMD() {
            if (this.sendBuf.data != null) {
                this.sendBuf.data[this.sendBuf.writeAddr, 0] = 2;
                this.sendBuf.data[this.sendBuf.writeAddr, 1] = 1;
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
            }
        }
        
        public void FAST_CONN_CMD(byte cmd) {
            if (this.sendBuf.data != null) {
                this.sendBuf.data[this.sendBuf.writeAddr, 0] = cmd; 
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
            }
        }
        
        public void DEV_INFO_CMD() {
            if (this.sendBuf.data != null) {
                this.sendBuf.data[this.sendBuf.writeAddr, 0] = 16;
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
            }
        }
        
        public void HOOK_OP_CMD() {
            if (this.sendBuf.data != null) {
                this.sendBuf.data[this.sendBuf.writeAddr, 0] = 8;
                this.sendBuf.data[this.sendBuf.writeAddr, 1] = 225;
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
            }
        }
        
        public void HOOK_ED_CMD() {
            if (this.sendBuf.data != null) {
                this.sendBuf.data[this.sendBuf.writeAddr, 0] = 8;
                this.sendBuf.data[this.sendBuf.writeAddr, 1] = 226;
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr + 1);
                this.sendBuf.writeAddr = (this.sendBuf.writeAddr % UsbDevice.HID_BUF_LENGTH);
            }
        }
        
        /// <summary>
        /// Waits while sendBuf is full, so that the next row queued does not make writeAddr catch
        /// up with readAddr and drop the reports not yet sent. It waits only while the send
        /// thread runs: not when none was started, when it has ended on a disconnect or a failed
        /// write, or when a positive pause level holds it for good.
        /// </summary>
        public void WaitSendBufRoom() {
            while (((((this.sendBuf.writeAddr + 1) % UsbDevice.HID_BUF_LENGTH) == this.sendBuf.readAddr) 
                        && ((this.sendThread != null) 
                        && (this.sendThread.IsAlive 
                        && (RenraDex.MainWindowViewModel.Instance.hid_pause_level <= 0))))) {
                Thread.Sleep(1);
            }
        }
        
        /// <summary>
        /// Drains one report per pass, in priority order: EQ, then navigation, then general. A
        /// steady EQ stream delays the other two rings.
        /// </summary>
        private void SendLoop() {
            while (true) {
                this.detectEvent.WaitOne();
                // After Disconnect, the loop returns and counts the exit in quitCount.
                if (IsDetected) {
                    if (this.eqSendBuf.readAddr != this.eqSendBuf.writeAddr) {
                        if (this.WriteReport(ref eqSendBuf) == false) {
                            break;
                        }
                        this.eqSendBuf.readAddr = (this.eqSendBuf.readAddr + 1);
                        this.eqSendBuf.readAddr = (this.eqSendBuf.readAddr 
                                    % UsbDevice.EQ_SEND_BUF_LENGTH);
                    }
                    else if ((this.naviSendBuf.readAddr != this.naviSendBuf.writeAddr)) {
                        if (this.WriteReport(ref naviSendBuf) == false) {
                            break;
                        }
                        this.naviSendBuf.readAddr = (this.naviSendBuf.readAddr + 1);
                        this.naviSendBuf.readAddr = (this.naviSendBuf.readAddr 
                                    % UsbDevice.NAVI_SEND_BUF_LENGTH);
                    }
                    else if ((this.sendBuf.readAddr != this.sendBuf.writeAddr)) {
                        if (this.WriteReport(ref sendBuf) == false) {
                            break;
                        }
                        this.sendBuf.readAddr = (this.sendBuf.readAddr + 1);
                        this.sendBuf.readAddr = (this.sendBuf.readAddr 
                                    % UsbDevice.HID_BUF_LENGTH);
                    }
                }
                else {
                    this.quitCount++;
                    return;
                }
                System.Threading.Thread.Sleep(2);
            }
        }
        
        /// <summary>
        /// Drains eight rings in fixed priority with a 1 ms pause per pass. Lower rings wait until
        /// every ring above them is empty.
        /// </summary>
        private void SendLoop20() {
            while (true) {
                this.detectEvent.WaitOne();
                if (IsDetected) {
                    if (this.eqSendBuf.readAddr != this.eqSendBuf.writeAddr) {
                        // Outside NORMAL and FAST_CONN, EQ reports are skipped without being sent,
                        // but readAddr still advances, so they are discarded.
                        if ((this.ConnMode == Mode.NORMAL || this.ConnMode == Mode.FAST_CONN) && 
                                    this.WriteReport20(ref eqSendBuf) == false) {
                            break;
                        }
                        this.eqSendBuf.readAddr = (this.eqSendBuf.readAddr + 1);
                        this.eqSendBuf.readAddr = (this.eqSendBuf.readAddr 
                                    % UsbDevice.EQ_SEND_BUF_LENGTH);
                    }
                    else if ((this.naviSendBuf.readAddr != this.naviSendBuf.writeAddr)) {
                        if (this.WriteReport20(ref naviSendBuf) == false) {
                            break;
                        }
                        this.naviSendBuf.readAddr = (this.naviSendBuf.readAddr + 1);
                        this.naviSendBuf.readAddr = (this.naviSendBuf.readAddr 
                                    % UsbDevice.NAVI_SEND_BUF_LENGTH);
                    }
                    else if ((this.sendBuf.readAddr != this.sendBuf.writeAddr)) {
                        if (this.WriteReport20(ref sendBuf) == false) {
                            break;
                        }
                        this.sendBuf.readAddr = (this.sendBuf.readAddr + 1);
                        this.sendBuf.readAddr = (this.sendBuf.readAddr 
                                    % UsbDevice.HID_BUF_LENGTH);
                    }
                    else if ((this.watchDogBuf.readAddr != this.watchDogBuf.writeAddr)) {
                        if (this.WriteReport20(ref watchDogBuf) == false) {
                            break;
                        }
                        this.watchDogBuf.readAddr = (this.watchDogBuf.readAddr + 1);
                        this.watchDogBuf.readAddr = (this.watchDogBuf.readAddr 
                                    % UsbDevice.WATCH_DOG_BUF_LENGTH);
                    }
                    else if ((this.syncCmdBuf.readAddr != this.syncCmdBuf.writeAddr)) {
                        if (this.WriteReport20(ref syncCmdBuf) == false) {
                            break;
                        }
                        this.syncCmdBuf.readAddr = (this.syncCmdBuf.readAddr + 1);
                        this.syncCmdBuf.readAddr = (this.syncCmdBuf.readAddr 
                                    % UsbDevice.SYNC_SEND_BUF_LENGTH);
                    }
                    else if ((this.syncFrameBuf.readAddr != this.syncFrameBuf.writeAddr)) {
                        if (this.WriteReport20(ref syncFrameBuf) == false) {
                            break;
                        }
                        this.syncFrameBuf.readAddr = (this.syncFrameBuf.readAddr + 1);
                        this.syncFrameBuf.readAddr = (this.syncFrameBuf.readAddr 
                                    % UsbDevice.SYNC_SEND_BUF_LENGTH);
                    }
                    else if ((this.associateBuf.readAddr != this.associateBuf.writeAddr)) {
                        if (this.WriteReport20(ref associateBuf) == false) {
                            break;
                        }
                        this.associateBuf.readAddr = (this.associateBuf.readAddr + 1);
                        this.associateBuf.readAddr = (this.associateBuf.readAddr 
                                    % UsbDevice.ASSOCIATE_BUF_LENGTH);
                    }
                    else if ((this.miniHookBuf.readAddr != this.miniHookBuf.writeAddr)) {
                        if (this.WriteReport20(ref miniHookBuf) == false) {
                            break;
                        }
                        this.miniHookBuf.readAddr = (this.miniHookBuf.readAddr + 1);
                        this.miniHookBuf.readAddr = (this.miniHookBuf.readAddr 
                                    % UsbDevice.MINI_HOOK_BUF_LENGTH);
                    }
                }
                else {
                    this.quitCount++;
                    return;
                }
                // Counts send-loop passes in the navigation view model.
#if MOON65
                RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.Test = RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.Test + 1;
#endif

                System.Threading.Thread.Sleep(1);
            }
        }
        
        /// <summary>
        /// On Win7, a probe is sent every 1750 ms. Each pass outside INIT takes one from the miss
        /// counter; after two passes with no type-1 reply (about 3.5 s) the device is disconnected.
        /// On other systems, probes go every 200 ms until the first reply, and then the thread
        /// exits.
        /// </summary>
        private void ConnDetectLoop() {
            while (true) {
                // Set once in Connect for short-report devices. It is never reset, so this wait
                // passes on every loop.
                this.connDetectEvent.WaitOne();
                if (RenraDex.MainWindowViewModel.IsWin7 == true) {
                    if ((this.IsDetected == true && this.ConnMode != Mode.INIT)) {
                        this.WIN7_CONN_DETECT_CMD();
                    }
                    System.Threading.Thread.Sleep(3500 / 2);
                    if (this.IsDetected) {
                        if (this.ConnMode != Mode.INIT) {
                            this.win7_conn_detect_count--;
                            if ((this.win7_conn_detect_count <= 0)) {
                                break;
                            }
                        }
                    }
                }
                else {
                    do {
                        if ((this.IsDetected == true && this.ConnMode != Mode.INIT))
                        {
                            this.WIN7_CONN_DETECT_CMD();
                        }
                        System.Threading.Thread.Sleep(200);
                    }
                    while (IsConnected != true);
                    return;
                }
            }
            this.IsConnected = false;
            // Locked like the read callbacks, so the disconnect cannot interleave with a report
            // being decoded.
            lock (this) {
                if ((this.Disconnected != null)) {
                    this.Disconnected(this, new System.EventArgs());
                }
                this.Disconnect(ObfuscatorRuntime.HiddenStrings.Get(1466));
            }
        }
        
        /// <summary>
        /// Counts down once per second while in INIT. initTimeout is reset to 0 by each received
        /// report and each mode change, so the application restarts after about 10 seconds in INIT
        /// with no report.
        /// </summary>
        private void InitWatchLoop() {
            while (true) {
                this.initWatchEvent.WaitOne();
                initTimeout = (initTimeout - 1);
                // Restart is requested on every tick once the count is -10 or lower, not just
                // once.
                if (initTimeout <= -10) {
                    RenraDex.MainWindowViewModel.Restart(ObfuscatorRuntime.HiddenStrings.Get(1500));
                }
                Thread.Sleep(1000);
            }
        }
        
        public enum Mode {
            
            DEFAULT = 0,
            FAST_CONN = 1,
            INIT = 2,
            NORMAL = 3,
        }
        
        public delegate void DataRcvHandler(string id, ref byte[] rcvData);
    }
}
