/*
 * Opens a HID device by its path, reads its attributes and capabilities, and registers it for
 * device notifications. It then opens separate read and write handles, each wrapped in a
 * FileStream. Input arrives through an asynchronous read that raises DataReceived with the shared
 * receive buffer and then queues the next read. Output is sent by IAP_SendData, which puts the
 * report ID in front of the data. An exception while reading or writing raises Disconnected and
 * then calls Disconnect, which clears the flags and events and closes the streams and handles. The
 * read callback waits on connectedSignal, so reads are only handled once Connect has finished
 * opening the output side.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using USBLib;

namespace USBLib
{
    public class UsbPicDevice
    {
        #region " Memcopy DLLIMPORT "
        /// <summary>
        /// Win32 function entry declaration.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);
        #endregion

        #region " PROPERTY & Event "
        public const int HID_BUF_LENGTH = 64;
        public string DevPath { get { return this.devicePath; } }
        public event DataRcvHandler DataReceived;
        /// <summary>
        /// Handlers get the device path and the receiveBuffer field by reference; the same array is
        /// refilled by the next read as soon as the handler returns, so data kept beyond the call
        /// must be copied.
        /// </summary>
        public delegate void DataRcvHandler(string id, ref byte[] rcvData);
        public event EventHandler Disconnected;
        /// <summary>
        /// Filled in through a ref argument when Connect registers for device notifications.
        /// </summary>
        private IntPtr deviceNotificationHandle;
        private FileStream outputStream;
        private FileStream inputStream;
        private SafeFileHandle writeHandle;
        private SafeFileHandle readHandle;
        private string capabilitiesText;
        private HidDevice hidDevice;
        private Thread readThread;
        private Thread keepAliveThread;
        private int reservedCount;
        private uint sendDataLength;
        private byte[] spareBuffer;
        public byte[] receiveBuffer;

        public byte[] sendBuf;


        private uint auxIndex1;
        private uint auxIndex2;
        
        public uint encodeIndex = 0;
        public uint infectIndex = 0;

        public bool IsDetected;
        public bool IsConnected;
        private string devicePath;
        #endregion

        #region " declare "
        ManualResetEvent readySignal = new ManualResetEvent(false);

        public byte[] driver_off_cmd = { 0x08, 0xE2, 0xFF };
        public bool isFirstRcv = true;

        /// <summary>
        /// Parsed from the constructor argument and written into byte 0 of every output report.
        /// </summary>
        private byte reportId;
        public int win7_conn_detect_count = 2;

        /// <summary>
        /// Set only after Connect has a writable output stream; GetInputReportData_PIC blocks on it
        /// inside its lock until then.
        /// </summary>
        private ManualResetEvent connectedSignal = new ManualResetEvent(false);
        /// <summary>
        /// Holds the whole output report: the report ID in byte 0, followed by the data bytes.
        /// </summary>
        private byte[] sendReport;
        /// <summary>
        /// USER 송신 패킷 헤더 부분
        /// </summary>
        private byte packetHeader = 0x08;

        private Random random = new Random();
        #endregion

        #region "Constructor"

        /// <summary>
        /// Handlers are attached before Connect runs, so a read that completes during connection
        /// can already raise them; Convert.ToByte throws if report_id is not a decimal number from
        /// 0 to 255.
        /// </summary>
        public UsbPicDevice(IntPtr handle, string dev_path, string report_id ,UsbPicDevice.DataRcvHandler rcv_handler, EventHandler disconn_handler, out bool is_success)
        {
            INIT();
            reportId = Convert.ToByte(report_id);
            this.DataReceived += rcv_handler;
            this.Disconnected += disconn_handler;
            is_success = Connect(handle, dev_path);
        }
        #endregion
        #region " CONNECT "
        /// <summary>
        /// Returns true only when the attributes were read, notification registration succeeded and
        /// both read and write handles are valid; the state of the streams does not affect the
        /// result.
        /// </summary>
        public bool Connect(IntPtr handle, string dev_path)
        {
            this.devicePath = dev_path;
            bool success = false;

            SafeFileHandle safeFileHandle = null;
            bool gotAttributes = false;
            if (dev_path != null)
            {
                this.hidDevice = new HidDevice();

                // This first handle is used only to read the attributes and capabilities, and it
                // is closed again before the working handles are opened.
                safeFileHandle = NativeFileMethods.CreateFile(dev_path, 0u, 3, IntPtr.Zero, 3, 0, 0);
                if (!safeFileHandle.IsInvalid)
                {
                    this.hidDevice.Attributes.Size = Marshal.SizeOf(this.hidDevice.Attributes);
                    success = HidDevice.GetAttributes(safeFileHandle, ref this.hidDevice.Attributes);
                    if (success)
                    {
                        gotAttributes = true;
                    }
                    else
                    {
                        gotAttributes = false;
                        safeFileHandle.Close();
                        safeFileHandle.Dispose();
                    }
                }
            }
            // A null path or an invalid query handle leaves gotAttributes false, so nothing below
            // runs and Connect returns false.
            if (gotAttributes)
            {
                success = DeviceManagement.Instance.RegisterForDeviceNotifications(dev_path, handle, DeviceManagement.Instance.hidGuid, ref this.deviceNotificationHandle);
                this.hidDevice.Capabilities = this.hidDevice.GetDeviceCapabilities(safeFileHandle);

               
                // The query handle is closed here whether or not registration succeeded, since
                // capabilities have already been read from it.
                safeFileHandle.Close();
                safeFileHandle.Dispose();
                if (success)
                {
                    this.capabilitiesText = this.hidDevice.FormatCapabilities(this.hidDevice.Capabilities);

                    // Reads and writes get separate handles, each wrapped in its own FileStream
                    // below.
                    this.writeHandle = NativeFileMethods.CreateFile(dev_path, 0xC0000000u, 3, IntPtr.Zero, 3, 0, 0);
                    this.readHandle = NativeFileMethods.CreateFile(dev_path, 0xC0000000u, 3, IntPtr.Zero, 3, 0, 0); 
                     

                    if (this.readHandle.IsInvalid || this.writeHandle.IsInvalid)
                    {
                        // An invalid read or write handle releases both handles and makes
                        // Connect return false.
                        this.writeHandle.Dispose();
                        this.readHandle.Dispose();
                        this.writeHandle = null;
                        this.readHandle = null;
                        success = false;
                    }
                    else
                    {
                        this.hidDevice.InitializeHandle(this.writeHandle);
                        this.hidDevice.InitializeHandle(this.readHandle);


                        if (this.hidDevice.Capabilities.InputReportByteLength > 0)
                        {
                            // Sized to the device's full input report length, and the same array
                            // is refilled by every read.
                            receiveBuffer = new byte[hidDevice.Capabilities.InputReportByteLength]; // receive buffer
                            this.inputStream = new FileStream(this.readHandle, FileAccess.Read, (int)this.hidDevice.Capabilities.InputReportByteLength, false);


                            // Reading is only started for input reports of at least 63 bytes; with
                            // a shorter report an input stream exists, but nothing here starts a
                            // read, so DataReceived is not raised.
                            if (inputStream.CanRead && hidDevice.Capabilities.InputReportByteLength >= 63)
                            {
                                // Starts the read loop: each completion runs
                                // GetInputReportData_PIC, which queues the next read itself.
                                this.inputStream.BeginRead(receiveBuffer, 0, receiveBuffer.Length, new AsyncCallback(GetInputReportData_PIC), this.receiveBuffer);
                            }




                        }
                        if (this.hidDevice.Capabilities.OutputReportByteLength > 0)
                        {
                            sendReport = new byte[hidDevice.Capabilities.OutputReportByteLength]; // send buffer


                            // One byte of the report is reserved for the report ID; for example, a
                            // 65-byte report leaves 64 data bytes.
                            sendDataLength = (uint)(this.hidDevice.Capabilities.OutputReportByteLength - 1);
                            sendBuf = new byte[sendDataLength];


                            outputStream = new FileStream(this.writeHandle, FileAccess.Write , (int)this.hidDevice.Capabilities.OutputReportByteLength, false);
                            // IsDetected, connectedSignal and IsConnected change only when the
                            // output stream can write; otherwise the read callback stays blocked
                            // on connectedSignal.
                            if (outputStream.CanWrite)
                            {
                                IsDetected = true;
                                connectedSignal.Set();
                                IsConnected = true;
                            }
                        }
                     }
                }
            }
            return gotAttributes && success;
        }

        

        /// <summary>
        /// Reading from USB-PIC. 
        /// Push array write result to event .
        /// </summary>
        public virtual void GetInputReportData_PIC(IAsyncResult ar)
        {
            /* 인터럽트로 수신 엔드포인트에 입력된 데이터를 전송 받음 */

            lock (this)
            {
                // Waiting happens while the lock is held, so other code locking this instance
                // waits as well.
                connectedSignal.WaitOne();
                // Disconnect clears IsDetected first, so a read completing after that does nothing
                // and the loop ends.
                if (this.IsDetected)
                {

                    try
                    {
                        // A read failure, for example after the device is removed, is rethrown
                        // here and goes to the catch block.
                        this.inputStream.EndRead(ar);

                        if (DataReceived != null)
                        {
                            // The handler runs on the callback thread inside the lock, and the
                            // next read is queued only after it returns.
                            DataReceived(devicePath, ref receiveBuffer); // push receive data
                        }
                        // Queues the next read into the same buffer, which keeps the loop going.
                        this.inputStream.BeginRead(receiveBuffer, 0, (int)this.hidDevice.Capabilities.InputReportByteLength, new AsyncCallback(GetInputReportData_PIC), receiveBuffer);

                    }
                    catch (Exception)
                    {
                        //==================================
                        // Device Disconnect
                        //==================================
                        if (Disconnected != null)
                            Disconnected(this, new EventArgs());
                        // Disconnected is raised before this call because Disconnect sets the
                        // event fields to null.
                        Disconnect(Messages.StringTable.GetString(1086));

                    }
                }
            }
        }
        #endregion


        #region " DISCONNECT "

        /// <summary>
        /// Disconnect handler and closes the handle then reset.
        /// </summary>
        public void Disconnect(string s)
        {
            // Flags are cleared first so that a read callback running at this point skips its
            // work.
            this.IsDetected = false;
            this.IsConnected = false;
            this.devicePath = null;
            // After this, the instance raises no events unless handlers are attached again.
            this.Disconnected = null;
            this.DataReceived = null;
            if (this.readThread != null)
            {
                uint waits = 0u;
                do
                {
                    waits += 1u;
                    Thread.Sleep(2);
                }
                while (this.readThread.ThreadState != System.Threading.ThreadState.Stopped && waits < 25u);
            }
            // Streams are closed before handles; the null checks let Disconnect run after a
            // partial connect or a second time.
            if (this.inputStream != null)
            {
                this.inputStream.Close();
                this.inputStream.Dispose();
                this.inputStream = null;
            }
            if (this.outputStream != null)
            {
                this.outputStream.Close();
                this.outputStream.Dispose();
                this.outputStream = null;
            }
            // A handle can exist without a stream when the report lengths were zero, so the
            // handles are closed on their own here.
            if (this.writeHandle != null && !this.writeHandle.IsInvalid)
            {
                this.writeHandle.Close();
                this.writeHandle.Dispose();
                this.writeHandle = null;
            }
            if (this.readHandle != null && !this.readHandle.IsInvalid)
            {
                this.readHandle.Close();
                this.readHandle.Dispose();
                this.readHandle = null;
            }
            this.hidDevice = null;
            // Sets IsDevRefresh on the shared main window view model after every disconnect.
            RenraDex.MainWindowViewModel.Instance.IsDevRefresh = true;
        }
        #endregion


        /// <summary>
        /// Copies the first report-length-minus-one bytes of data_buf into sendReport after the
        /// report ID and writes the whole report in one synchronous call; with a 65-byte report,
        /// data_buf[0..63] goes to sendReport[1..64]. A shorter data_buf makes the copy throw
        /// before the try block, so that error reaches the caller and does not trigger a
        /// disconnect.
        /// </summary>
        public void IAP_SendData(byte[] data_buf)
        {
            if (this.writeHandle != null && !this.writeHandle.IsInvalid)
            {
                int outputReportLength = this.hidDevice.Capabilities.OutputReportByteLength;
                if (outputReportLength > 0)
                {
                    int dataLength = (outputReportLength - 1);

                        for (int i = 0; i < dataLength; i++)
                        {
                            sendReport[i + 1] = data_buf[i];
                        }

                        try
                            {
                            if (outputStream.CanWrite)
                            {
                                // The report ID is written into byte 0 on every send.
                                sendReport[0] = reportId;
                                outputStream.Write(sendReport, 0, sendReport.Length);
                            }
                        }
                        catch (Exception)
                        {
                            //==================================
                            // Device Disconnect
                            //==================================
                            if (this.Disconnected != null)
                            {
                                this.Disconnected(this, new EventArgs());
                            }
                            // As in the read path, the event is raised before Disconnect sets it
                            // to null.
                            this.Disconnect(Messages.StringTable.GetString(1092));

                        }
                }
            }
        }

      


        #region " INIT "
        /// <summary>
        /// Each constructor call starts a lowest-priority background thread that only sleeps in a
        /// loop; because it is a background thread, it does not keep the process running.
        /// </summary>
        private void INIT()
        {
            this.keepAliveThread = new Thread(delegate ()
            {
                while (true)
                {
                    Thread.Sleep(1000);
                }
            });
            this.keepAliveThread.Priority = ThreadPriority.Lowest;
            this.keepAliveThread.IsBackground = true;
            this.keepAliveThread.Start();
        }
        #endregion

        
        /// <summary>
        /// Pairs a two-dimensional byte array with separate write and read positions.
        /// </summary>
        public struct DataBuffer
        {

            public int writeAddr; // Position of write buffer   ( Included start_code ) 

            public int readAddr; // Position of read buffer


            public byte[,] data;

        }


    }
}
