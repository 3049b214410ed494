using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Linq;
using System.Windows.Threading;
using System.ComponentModel.Design;
using System.Management;
using Un4seen.Bass;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using RenraDex;

namespace RenraDex
{
    public class MixEQ : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void DoPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Each of these tables holds one entry per band: 18, 14 or 6 in order, matching the band
        /// edges below.
        /// </summary>
        private double[] eq_main_boost = new double[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 6, 7, 10 };
        
        private double[] eq_spec3_decrease = new double[] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 0, 0, 0, 0, 0 };
        private double[] eq_spec14_he10 = new double[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 7, 10 };
        private double[] eq_spec14_up = new double[] { 5, 5, 5, 5, 5, 9 };
        private double[] eq_spec6_down = new double[] { 12, 8, 4, 4, 0, 0 };

        public const double main_gain = 1;
        // /////////////////////////////
        // internal vars
        private IntPtr hWnd;          // filled with the window handle of main form
        public int _selectedAudioIndex = -1;
        private readonly DispatcherTimer _refreshTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);

        private bool is_playing;
        private bool is_paused;
        private int activeStreamHandle;
        private long last_tick;
        private double previous_bass;

        private Thread sound_card_selection_thd;
        private Thread peak_thd;
        private static MixEQ instance = null;
        private string testValue;
        private ushort mix_val;
        private SoundDevice _selectionDevice;
        RECORDPROC _myRecProc;
        public BASS_DEVICEINFO[] selected_dev_list;
        private BASS_DEVICEINFO[] curr_dev_list;
        private BASS_DEVICEINFO prev_dev, curr_dev;

        private readonly int WM_EQ_DATA = (int)Un4seen.Bass.BASSData.BASS_DATA_FFT2048;


        // for fft special effect
        private int fft_int1;   // start freq index
        private int fft_int2;   // end freq index

        private int sample_rate = 44100;
        private float[] fft_buffer = new float[1024];          // fft data buffer

        /// <summary>
        /// Band edges are FFT bin indexes, not Hz. The last entry, 930, closes the frame and must
        /// equal the top bin reached.
        /// </summary>
        private uint[] list_freq18 = new uint[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 13, 16, 21, 28, 36, 47, 60, 78, 930 }; //具50Hz能覆盖160Hz，故先退一位
        private uint[] list_freq14 = new uint[] { 2, 3, 4, 5, 7, 10, 14, 21, 32, 47, 65, 87, 119, 930 };
        private uint[] list_freq6 = new uint[] { 4, 9, 19, 43, 75, 930 };
        private int HOLD_TIME = 5000;

        private List<FastConn> conn_ptr_list = new List<FastConn>();

        public static MixEQ Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEQ();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public int GetFFTFrequencyIndex(int frequency)
        {
            #pragma warning disable CS0618
            return Un4seen.Bass.Utils.FFTFrequency2Index(frequency, 2048, sample_rate);
            #pragma warning restore CS0618
        }

        /// <summary>
        /// FFT2048 yields 1024 values, which matches fft_buffer. Returns false while paused or when
        /// no data could be read, and the buffer is then left unchanged.
        /// </summary>
        public bool GetFFTData(float[] fftDataBuffer)
        {
            if (is_paused) return false;
            if (Un4seen.Bass.Bass.BASS_ChannelGetData(ActiveStreamHandle, fftDataBuffer, WM_EQ_DATA) <= 0) return false;
            return true;
        }
        public string TestValue
        {
            get { return testValue; }
            set
            {
                testValue = value;
                DoPropertyChanged("TestValue");
            }
        }

        private void StartSoundCardSelectionThread()
        {
            sound_card_selection_thd = new Thread(new ThreadStart(SoundCardSelectionThreadMethod));
            sound_card_selection_thd.Priority = ThreadPriority.AboveNormal;
            sound_card_selection_thd.Start();
        }

        private void StartPeakThread()
        {
            peak_thd = new Thread(new ThreadStart(peakHandle));
            peak_thd.Priority = ThreadPriority.AboveNormal;
            peak_thd.IsBackground = true;
            peak_thd.Start();
        }

        public bool _is_device_manual = true;
        public bool IsDeviceManual
        {
            get { return _is_device_manual; }
            set
            {
                _is_device_manual = value;
                DoPropertyChanged("IsDeviceManual");
                // Every change is written to the settings file at once.
                saveCurrentXmlConfig();
            }
        }

        public SoundDevice SelectionDevice
        {
            get { return _selectionDevice; }
            set
            {
                _selectionDevice = value;
                // Choosing a device copies its identity into the manual fields and saves them
                // immediately.
                manual_device_driver = _selectionDevice.driver;
                manual_device_name = _selectionDevice.name;
                manual_device_id = _selectionDevice.id;

                DoPropertyChanged("SelectionDevice");
                saveCurrentXmlConfig();
            }
        }

        
        private ObservableCollection<SoundDevice> _devList = new ObservableCollection<SoundDevice>();
        public ObservableCollection<SoundDevice> DevList
        {
            get { return _devList; }
            set
            {
                _devList = value;
                DoPropertyChanged("DevList");
            }
        }

        public int record_dev_index = -1;           // 枚举到可用录音设备时，为真正的设备索引; 没有有效的录音设备时，这里为-1

        private int _stored_device_number = -1;     // to find whether device modified or not

        public string dst_device_id = "";
        public string dst_device_name = "";
        public string dst_device_driver = "";
        public string default_device_id = "";
        public string default_device_name = "";
        public string default_device_driver = "";
        public string manual_device_id = "";
        public string manual_device_name = "";
        public string manual_device_driver = "";


        /// <summary>
        /// Despite the name, this writes a small key=value text in GB2312. A missing file is first
        /// created with empty keys. The whole file is then overwritten with the current manual
        /// state.
        /// </summary>
        private void saveCurrentXmlConfig()
        {
            string xmlString = "";
            if (!Directory.Exists(MainWindowViewModel.Instance.mainFolderPath) || !File.Exists(MainWindowViewModel.Instance.eqFilePath))
            {
                xmlString = "[Device]\r\nmanual=\r\nname=\r\ndriver=\r\nid=";
                using (StreamWriter sw = new StreamWriter(MainWindowViewModel.Instance.eqFilePath, false, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    sw.Write(xmlString);
                }
            }

            xmlString = "[Device]\r\nmanual=" + _is_device_manual.ToString() +
                    "\r\nname=" + manual_device_name +
                    "\r\ndriver=" + manual_device_driver +
                    "\r\nid=" + manual_device_id;
            using (StreamWriter sw = new StreamWriter(MainWindowViewModel.Instance.eqFilePath, false, System.Text.Encoding.GetEncoding("GB2312")))
            {
                sw.Write(xmlString);
            }
        }

        /// <summary>
        /// Reads back what saveCurrentXmlConfig writes into the manual fields. Without the file
        /// manual is off (the default device is followed, as CommonMusic does) and the names keep
        /// their values; an empty or unreadable manual= reads as false.
        /// </summary>
        private void loadCurrentXmlConfig()
        {
            _is_device_manual = false;
            if (!File.Exists(MainWindowViewModel.Instance.eqFilePath))
                return;
            foreach (string line in File.ReadAllLines(MainWindowViewModel.Instance.eqFilePath, System.Text.Encoding.GetEncoding("GB2312")))
            {
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string value = line.Substring(eq + 1);
                switch (line.Substring(0, eq))
                {
                    case "manual": bool.TryParse(value, out _is_device_manual); break;
                    case "name": manual_device_name = value; break;
                    case "driver": manual_device_driver = value; break;
                    case "id": manual_device_id = value; break;
                }
            }
        }

        /// <summary>
        /// Returning true tells BASS to keep recording. The samples themselves are read through
        /// BASS_ChannelGetData rather than here.
        /// </summary>
        public bool proc(int handle, IntPtr buffer, int length, IntPtr user)
        {
            return true;
        }

        /// <summary>
        /// Picks the target device and returns its index in the recording device list, or -1 when
        /// there is no match. The default device is taken from the playback list returned by
        /// BASS_GetDeviceInfos.
        /// </summary>
        private int WatchOsAudioDevice()
        {
           
            // /////////////////////////////
            // selected_dev_list
            selected_dev_list = Un4seen.Bass.Bass.BASS_GetDeviceInfos();
            if (selected_dev_list != null)
            {
                default_device_id = "";
                default_device_name = "";
                default_device_driver = "";
                for (int i = 0; i < selected_dev_list.Length; i++)
                {
                    if (selected_dev_list[i].IsDefault)
                    {
                        default_device_id = selected_dev_list[i].id;
                        default_device_name = selected_dev_list[i].name;
                        default_device_driver = selected_dev_list[i].driver;

                        break;
                    }
                }

                // The manual choice is used only while all three manual fields are non-empty.
                // Otherwise the default device is taken.
                if (_is_device_manual && manual_device_id != "" && manual_device_name != "" && manual_device_driver != "")
                {
                    dst_device_id = manual_device_id;
                    dst_device_name = manual_device_name;
                    dst_device_driver = manual_device_driver;
                }
                else
                {
                    dst_device_id = default_device_id;
                    dst_device_name = default_device_name;
                    dst_device_driver = default_device_driver;
                }
            }

            // /////////////////////////////
            // curr_dev_list
            curr_dev_list = Un4seen.Bass.Bass.BASS_RecordGetDeviceInfos();
            // Reset here so that a device that has disappeared reports -1 instead of its old
            // index.
            record_dev_index = -1;
            if (curr_dev_list != null && dst_device_id != "")
            {
                for (int i = 0; i < curr_dev_list.Length; i++)
                {
                    // A device counts as the same only when id, name and driver all match.
                    if (curr_dev_list[i].id == dst_device_id && curr_dev_list[i].name == dst_device_name && curr_dev_list[i].driver == dst_device_driver)
                    {
                        record_dev_index = i;
                        break;
                    }
                }
            }

            return record_dev_index;
        }

        /// <summary>
        /// Called once a second. It compares the recording device that should be in use with the
        /// one used last time. It stops the old stream when that device has vanished or changed id,
        /// and opens and starts recording on the new one.
        /// </summary>
        private void Check_is_changed()
        {
            bool need_start = false;
            bool need_stop = false;
            int curr_record_dev_index = WatchOsAudioDevice();
            if (curr_record_dev_index != -1)
            {
                curr_dev = curr_dev_list[curr_record_dev_index];
                // prev_dev is null at start-up or after a stop, so a device found now is always
                // started.
                if (prev_dev != null)
                {
                    if (curr_dev.id != prev_dev.id)
                    {
                        need_start = true;
                        need_stop = true;
                    }
                }
                else
                {
                    need_start = true;
                }
            }
            else
            {
                curr_dev = null;
                if (prev_dev != null)
                {
                    need_stop = true;
                }
            }

            if (need_stop)
            {
                if (ActiveStreamHandle != 0)
                {
                    Un4seen.Bass.Bass.BASS_ChannelStop(ActiveStreamHandle);
                }
                prev_dev = null;
            }

            if (need_start)
            {
                // BASS_ERROR_ALREADY means this device was opened on an earlier pass, which is
                // accepted so that switching back to it still works.
                if (!Un4seen.Bass.Bass.BASS_RecordInit(curr_record_dev_index) && Un4seen.Bass.Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
                {
                    MessageBox.Show("Can't initialize the recording device.");
                }
                if (!Un4seen.Bass.Bass.BASS_RecordSetDevice(curr_record_dev_index))
                {
                    MessageBox.Show("Can't select the recording device.");
                }
                // Records 2 channels at sample_rate. The returned handle is what GetFFTData reads
                // from.
                ActiveStreamHandle = Un4seen.Bass.Bass.BASS_RecordStart(sample_rate, 2, BASSFlag.BASS_DEFAULT, _myRecProc, hWnd);
            }

            prev_dev = curr_dev;
            if (curr_dev == null)
            {
                // With no device present, this extra second makes the poll run every 2 seconds.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Runs forever on a background thread, about 30 times a second. Each pass reads one FFT
        /// frame and, for every connected device that is awake and in music mode, folds the FFT
        /// bins into 18, 14 or 6 bands and queues one packet to it.
        /// </summary>
        private void peakHandle()
        {
            double[] peak18_last = new double[18];
            double[] peak18_cur = new double[18];

            double[] peak14_last = new double[14];
            double[] peak14_cur = new double[14];
            
            double[] peak6_last = new double[6];
            double[] peak6_cur = new double[6];

            FastConn conn;
            double eq_peak_coef = 5;
            double eq_peak_coef_main = 0.2;
            double eq_peak_coef_spec = 0.1;
            double cur_peak_raw = 0;
            double curr_max_fft_val = 0;
            uint cur_freq_index = 0;
            while (true)
            {
                GetFFTData(fft_buffer);
                cur_peak_raw = 0;
                curr_max_fft_val = 0;
                cur_freq_index = 0;
                List<FastConn> conn_snapshot;
                lock (conn_ptr_list)
                {
                    conn_snapshot = new List<FastConn>(conn_ptr_list);
                }
                if (curr_dev != null && conn_snapshot.Count > 0)
                {
                    for (int i = 0; i < conn_snapshot.Count; i++)
                    {
                        if (conn_snapshot[i].hidDev != null && conn_snapshot[i].hidDev.IsConnected && conn_snapshot[i].is_low_power != 1)
                        {
                            conn = conn_snapshot[i];
                            if (conn.is_mb_actived == 1)
                            {
                                
                                if ((conn.light_sync_state == 0 && (conn.mb_mode == 1 || conn.mb_mode == 13 && conn.CurAssoMode == 1)) ||
#if LightSync
                                     (conn.light_sync_state == 1 && LightSync.NavigationViewModel.Instance.light_sync.mode == 1))
#else
                                     false)
#endif
                                {
                                    if (conn.spec_count == 18)
                                    {
                                        // Walks the FFT bins from 20 Hz to 20 kHz, keeping the
                                        // largest bin seen since the last band edge. When the bin
                                        // index equals the next edge in list_freq18, that maximum
                                        // becomes the band value and the running maximum restarts.
                                        // A frame is sent only when the last edge, 930, is
                                        // reached. That requires fft_int2 to be at least 930:
                                        // 20000 * 2048 / 44100 is about 928.8, plus one.
                                        for (int cur_len = fft_int1; cur_len <= fft_int2; cur_len++)
                                        {
                                            if (conn.eq_spec_style == 1)            // 普通频谱
                                            {
                                                cur_peak_raw = fft_buffer[cur_len];
                                                eq_peak_coef = 5;
                                                eq_peak_coef_main = 0.2;
                                                eq_peak_coef_spec = 0.1;
                                            }
                                            else if (conn.eq_spec_style == 2)       // 电平表
                                            {
                                                // The square root lifts quiet bins more than loud
                                                // ones, so 0.01 becomes 0.1 and 0.25 becomes 0.5.
                                                // The smaller coefficients below offset that lift.
                                                cur_peak_raw = Math.Sqrt(fft_buffer[cur_len]);
                                                eq_peak_coef = 2;
                                                eq_peak_coef_main = 0.08;
                                                eq_peak_coef_spec = 0.04;
                                            }
                                            if (curr_max_fft_val < cur_peak_raw)
                                            {
                                                curr_max_fft_val = cur_peak_raw;
                                            }
                                            if (curr_max_fft_val < 0)
                                            {
                                                curr_max_fft_val = 0;
                                            }
                                            // The edge lists must be strictly ascending and lie
                                            // inside fft_int1..fft_int2. Otherwise an edge is
                                            // never matched and the band index never advances.
                                            uint next_list_freq = list_freq18[cur_freq_index];
                                            if (cur_len == next_list_freq)
                                            {
                                                if (cur_freq_index < 17)
                                                {
                                                    peak18_cur[cur_freq_index] = curr_max_fft_val;
                                                    cur_freq_index++;
                                                    curr_max_fft_val = 0;
                                                }
                                                else if (cur_len == list_freq18[list_freq18.Length - 1])
                                                {
                                                    peak18_cur[17] = curr_max_fft_val;
                                                    curr_max_fft_val = 0;
                                                    cur_freq_index = 0;
                                                    for (int cln = 0; cln < 18; cln++)
                                                    {
                                                        if (conn.light_sync_state == 0)
                                                        {
                                                            // Level = peak * (base + main_gain * main coef +
                                                            // band gain * spec coef) * 255. Each gain entry
                                                            // covers three neighbouring bands. For example, peak
                                                            // 0.1, base 5, main_gain 10 and gain 10 give 0.1 *
                                                            // (5 + 2 + 1) * 255 = 204.
                                                            peak18_last[cln] = (int)((peak18_cur[cln] * (eq_peak_coef + conn.main_gain * eq_peak_coef_main + (conn.spec_gain != null ? conn.spec_gain[(cln / 3)] : 0) * eq_peak_coef_spec)) * 255);
                                                        }
                                                        else 
                                                        {
                                                            // Under light sync, the shared main gain replaces
                                                            // the device's own gain, and the per-band gains are
                                                            // not applied.
#if LightSync
                                                            peak18_last[cln] = (int)((peak18_cur[cln] * (eq_peak_coef + LightSync.NavigationViewModel.Instance.light_sync.eq.main_gain * eq_peak_coef_main)) * 255);
#endif
                                                        }
                                                        // Subtracts a small floor from the lower bands so
                                                        // that low noise stays dark. For example, 204
                                                        // becomes 200. Values at or below the floor become 0
                                                        // rather than going negative.
                                                        if (peak18_last[cln] > eq_spec3_decrease[cln])
                                                        {
                                                            peak18_last[cln] -= eq_spec3_decrease[cln];
                                                        }
                                                        else
                                                        {
                                                            peak18_last[cln] = 0;
                                                        }

                                                        if (peak18_last[cln] > 255) { peak18_last[cln] = 255; }
                                                    }

                                                    // Every packet sets the same header and master
                                                    // bytes, followed by one byte per band starting at
                                                    // SPEC_DATA.
                                                    conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, (int)EQ_DATA_INDEX.PACK_HEAD] = 8;
                                                    conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, (int)EQ_DATA_INDEX.MASTER] = 38;
                                                    for (int k = 0; k < 18; k++)
                                                    {
                                                        double d = peak18_last[k];

                                                        // The byte cast needs a value in 0..255. Without
                                                        // this clamp, larger values would wrap around.
                                                        if (d > 255) { d = 255; }
                                                        if (d < 0) { d = 0; }
                                                        conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, k + (int)EQ_DATA_INDEX.SPEC_DATA] = (byte)d;
                                                    }
                                                    // eqSendBuf is a ring of 64 slots. The write
                                                    // position moves on only while the main switch is
                                                    // on. Otherwise the next frame overwrites the same
                                                    // slot.
                                                    if (MainWindowViewModel.Instance.MainEnabled)
                                                    {
                                                        conn.hidDev.eqSendBuf.writeAddr++;
                                                        conn.hidDev.eqSendBuf.writeAddr %= 64;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (conn.spec_count == 14)
                                    {
                                        // This is the same band folding as the 18-band path, using
                                        // the list_freq14 edges.
                                        for (int cur_len = fft_int1; cur_len <= fft_int2; cur_len++)
                                        {
                                            if (conn.eq_spec_style == 1)            // 普通频谱
                                            {
                                                cur_peak_raw = fft_buffer[cur_len];
                                                eq_peak_coef = 5;
                                                eq_peak_coef_main = 0.2;
                                                eq_peak_coef_spec = 0.1;
                                            }
                                            else if (conn.eq_spec_style == 2)       // 电平表
                                            {
                                                cur_peak_raw = Math.Sqrt(fft_buffer[cur_len]);
                                                eq_peak_coef = 2;
                                                eq_peak_coef_main = 0.08;
                                                eq_peak_coef_spec = 0.04;
                                            }
                                            if (curr_max_fft_val < cur_peak_raw)
                                            {
                                                curr_max_fft_val = cur_peak_raw;
                                            }
                                            if (curr_max_fft_val < 0)
                                            {
                                                curr_max_fft_val = 0;
                                            }
                                            uint next_list_freq = list_freq14[cur_freq_index];
                                            if (cur_len == next_list_freq)
                                            {
                                                if (cur_freq_index < 13)
                                                {
                                                    peak14_cur[cur_freq_index] = curr_max_fft_val;
                                                    cur_freq_index++;
                                                    curr_max_fft_val = 0;
                                                }
                                                else if (cur_len == list_freq14[list_freq14.Length - 1])
                                                {
                                                    peak14_cur[13] = curr_max_fft_val;
                                                    curr_max_fft_val = 0;
                                                    cur_freq_index = 0;
                                                    for (int cln = 0; cln < 14; cln++)
                                                    {
                                                        if (conn.light_sync_state == 0)
                                                        {
                                                            // The 14-band path takes its base coefficient per
                                                            // band from eq_spec14_he10, which rises to 10 on the
                                                            // highest band, instead of a single base. No floor
                                                            // is subtracted afterwards. The gain index cln / 3
                                                            // reaches 4 here.
                                                            peak14_last[cln] = (int)((peak14_cur[cln] * (eq_spec14_he10[cln] + conn.main_gain * eq_peak_coef_main + (conn.spec_gain != null ? conn.spec_gain[(cln / 3)] : 0) * eq_peak_coef_spec)) * 255);
                                                        }
                                                        else 
                                                        {
#if LightSync
                                                            peak14_last[cln] = (int)((peak14_cur[cln] * (eq_spec14_he10[cln] + LightSync.NavigationViewModel.Instance.light_sync.eq.main_gain * eq_peak_coef_main)) * 255);
#endif
                                                        }
                                                        if (peak14_last[cln] > 255) { peak14_last[cln] = 255; }
                                                    }

                                                    conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, (int)EQ_DATA_INDEX.PACK_HEAD] = 8;
                                                    conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, (int)EQ_DATA_INDEX.MASTER] = 38;
                                                    for (int k = 0; k < 14; k++)
                                                    {
                                                        double d = peak14_last[k];

                                                        if (d > 255) { d = 255; }
                                                        if (d < 0) { d = 0; }
                                                        conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, k + (int)EQ_DATA_INDEX.SPEC_DATA] = (byte)d;
                                                    }
                                                    if (MainWindowViewModel.Instance.MainEnabled)
                                                    {
                                                        conn.hidDev.eqSendBuf.writeAddr++;
                                                        conn.hidDev.eqSendBuf.writeAddr %= 64;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (conn.spec_count == 6)
                                    {
                                        // to find spec6_down
                                        for (int cur_len = fft_int1; cur_len <= fft_int2; cur_len++)
                                        {
                                            // The 6-band path always uses the raw bin magnitude,
                                            // with no square-root option.
                                            cur_peak_raw = fft_buffer[cur_len];

                                            if (curr_max_fft_val < cur_peak_raw)
                                            {
                                                curr_max_fft_val = cur_peak_raw;
                                            }
                                            if (curr_max_fft_val < 0)
                                            {
                                                curr_max_fft_val = 0;
                                            }
                                            uint next_list_freq = list_freq6[cur_freq_index];
                                            if (cur_len == next_list_freq)
                                            {
                                                if (cur_freq_index < 5)
                                                {
                                                    peak6_cur[cur_freq_index] = curr_max_fft_val;
                                                    cur_freq_index++;
                                                    curr_max_fft_val = 0;
                                                }
                                                else if (cur_len == list_freq6[list_freq6.Length - 1])
                                                {
                                                    peak6_cur[5] = curr_max_fft_val;
                                                    curr_max_fft_val = 0;
                                                    cur_freq_index = 0;
                                                    for (int cln = 0; cln < 6; cln++)
                                                    {
                                                        if (conn.light_sync_state == 0)
                                                        {
                                                            // With six bands, each band has its own gain entry
                                                            // rather than one entry shared by three bands.
                                                            peak6_last[cln] = (int)((peak6_cur[cln] * (eq_peak_coef + conn.main_gain * eq_peak_coef_main + (conn.spec_gain != null ? conn.spec_gain[cln] : 0) * eq_peak_coef_spec)) * 255);
                                                        }
                                                        else 
                                                        {
#if LightSync
                                                            peak6_last[cln] = (int)((peak6_cur[cln] * (eq_peak_coef + LightSync.NavigationViewModel.Instance.light_sync.eq.main_gain * eq_peak_coef_main)) * 255);
#endif
                                                        }
                                                        // The floor is steepest on the lowest bands: 12, 8,
                                                        // 4, 4, then nothing.
                                                        if (peak6_last[cln] > eq_spec6_down[cln])
                                                        {
                                                            peak6_last[cln] -= eq_spec6_down[cln];
                                                        }
                                                        else
                                                        {
                                                            peak6_last[cln] = 0;
                                                        }

                                                        if (peak6_last[cln] > 255) { peak6_last[cln] = 255; }
                                                    }

                                                    conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, (int)EQ_DATA_INDEX.PACK_HEAD] = 8;
                                                    conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, (int)EQ_DATA_INDEX.MASTER] = 38;
                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        double d = peak6_last[k];

                                                        if (d > 255) { d = 255; }
                                                        if (d < 0) { d = 0; }
                                                        conn.hidDev.eqSendBuf.data[conn.hidDev.eqSendBuf.writeAddr, k + (int)EQ_DATA_INDEX.SPEC_DATA] = (byte)d;
                                                    }
                                                    if (MainWindowViewModel.Instance.MainEnabled)
                                                    {
                                                        conn.hidDev.eqSendBuf.writeAddr++;
                                                        conn.hidDev.eqSendBuf.writeAddr %= 64;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        
                    }
                }
                // A 33 ms pause gives roughly 30 frames per second to every device.
                Thread.Sleep(33);           // 33ms
            }
        }

        #region DataTemplate to Define Audio Device
        public class AudioDevice
        {
            public string ID { get; set; }
            public string Name { get; set; }
        }
        #endregion
        #region DataTemplate to Define Sound Device
        public class SoundDevice
        {
            public string name { get; set; }
            public string driver { get; set; }
            public string id { get; set; }

            public SoundDevice(string n, string d, string i)
            {
                name = n;
                driver = d;
                id = i;
            }
        }
        #endregion

        #region Enum to define EQ Data
        public enum EQ_DATA_INDEX
        {
            PACK_HEAD = 0,
            MASTER,
            SPEC_DATA,
        }
        public enum EQ_INDEX
        {
            PACK_HEAD = 0,
            MASTER = 1,
            MAIN_SPEED1 = 2,
            MAIN_SPEED2 = 4,
            SPEC4_AVER = 7,
        }
        #endregion


        private int _selectedAudioDev_Index = -1;       // index used to select Audio device

        public bool is_inited = false;      // initialize

        /// <summary>
        /// 音频分析初始化，开启线程，开启音频设备
        /// </summary>
        public void Initialize(IntPtr handle, bool is_manual, string dev_name, string dev_driver, string dev_id)
        {
            hWnd = handle;
            _is_device_manual = is_manual;
            manual_device_driver = dev_driver;
            manual_device_name = dev_name;
            manual_device_id = dev_id;

            // 20 kHz and 20 Hz are turned into bin indexes for a 2048-point FFT at sample_rate.
            // Each bin is about 21.5 Hz wide, so 20 Hz falls in bin 0 or 1. The +1 makes the top
            // edge inclusive, and 2047 caps the index.
            fft_int2 = Math.Min(GetFFTFrequencyIndex(20000) + 1, 2047);     // from high freq, max 20kHz, max index 2047
            fft_int1 = Math.Min(GetFFTFrequencyIndex(20), 2047);              // from low freq, 20Hz

            // ///////////////////////////
            // audio device detect            
            if (_myRecProc == null)
            {
                // The delegate is kept in a field so that it stays alive for as long as BASS may
                // call it.
                _myRecProc = new RECORDPROC(proc);
            }

            int curr_record_dev_index = WatchOsAudioDevice();
            // The device list and the restored selection are filled only when a recording device
            // was matched.
            if (curr_record_dev_index != -1)
            {
                foreach (BASS_DEVICEINFO dev in selected_dev_list)
                {
                    DevList.Add(new SoundDevice(dev.name, dev.driver, dev.id));
                    if (dev.id == manual_device_id && dev.driver == manual_device_driver && dev.name == manual_device_name)
                    {
                        _selectionDevice = DevList[DevList.Count - 1];
                    }
                }
            }           

            StartSoundCardSelectionThread();
            StartPeakThread();
            if (Un4seen.Bass.Bass.BASS_RecordGetDeviceCount() <= 0)
            {
                MessageBox.Show("There are no devices for audio recording. Exit.", "Error!");
            }
            is_inited = true;
        }

        /// <summary>
        /// The start: analysis with the device choice saved in eqFilePath.
        /// </summary>
        public void Initialize(IntPtr handle)
        {
            loadCurrentXmlConfig();
            Initialize(handle, _is_device_manual, manual_device_name, manual_device_driver, manual_device_id);
        }

        public void Connect(FastConn fc)
        {
            // Adding the same connection twice has no effect.
            lock (conn_ptr_list)
            {
                if(!conn_ptr_list.Contains(fc))
                {
                    conn_ptr_list.Add(fc);
                }
            }
        }

        public void DisConnect(FastConn fc)
        {
            lock (conn_ptr_list)
            {
                if (conn_ptr_list.Contains(fc))
                {
                    conn_ptr_list.Remove(fc);
                }
            }
        }

        // //////////////////////////////
        public int ActiveStreamHandle
        {
            // The protected setter raises PropertyChanged only when the handle actually changes.
            get { return activeStreamHandle; }
            protected set
            {
                int tmp = activeStreamHandle;
                activeStreamHandle = value;
                if (tmp != activeStreamHandle)
                {
                    DoPropertyChanged("ActiveStreamHandle");
                }
            }
        }

        private void SoundCardSelectionThreadMethod()
        {
            while (true)
            {
                this.Check_is_changed();
                Thread.Sleep(1000);
            }
        }
    }
}
