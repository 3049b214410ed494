using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Un4seen.Bass;
using System.Windows;
using System.Threading;

namespace RenraDex
{
    public class CommonMusic : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static CommonMusic instance;

        /// <summary>
        /// Lazily created on first access; the setter can replace the shared instance.
        /// </summary>
        public static CommonMusic Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommonMusic();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

#region EQ
        public const double main_gain = 1.0;

        private void eqBarRenderFFTData()
        {
            // vol and peak_val persist across frames. Each frame overwrites all six entries before
            // any are sent.
            double[] vol = new double[6];//quiet zone
            double[] peak_val = new double[6];

            while (true)
            {
                GetFFTData(fft);
                FastConn fc;

                double vol_tmp = 0.00;
                double max_val_tmp = 0.00;
                uint ui = 0;

                // Walks FFT bins from StartFreqPos to EndFreqPos and keeps the largest magnitude
                // seen in each band. A band closes on the bin equal to its FreqTables entry, and
                // that boundary bin counts toward the closing band. At 44100 Hz with a 1024-point
                // FFT each bin is about 43 Hz wide, so bin 4 is near 172 Hz and bin 465 is near 20
                // kHz.
                for (int i = StartFreqPos; i <= EndFreqPos; ++i)
                {
                    vol_tmp = System.Math.Sqrt(fft[i]);
                    if (max_val_tmp < vol_tmp)
                        max_val_tmp = vol_tmp;

                    if (max_val_tmp < 0)
                        max_val_tmp = 0;

                    // ui stays in 0..5 because it is only incremented while below 5, so this index
                    // never runs past the six-entry table.
                    uint sum2 = FreqTables[ui];
                    if (i == sum2)
                    {
                        if (ui < 5)
                        {
                            vol[ui] = max_val_tmp;
                            ++ui;
                            max_val_tmp = 0.00;
                        }
                        else if (i == FreqTables[FreqTables.Length - 1])   //六個區塊段
                        {
                            vol[5] = max_val_tmp; //最後一段
                            max_val_tmp = 0.00;

                            // Resets the band cursor so the next frame starts again at the first
                            // band.
                            ui = 0;
                            //filter
                            for (int ii = 0; ii < 6; ii++)
                            {
                                if (vol[ii] > bottom_noise_filter[ii])
                                {
                                    // Subtracts the band's noise floor and scales to 0..240,
                                    // rounding half up. Example: vol 0.5 and filter 0.08 give 0.42
                                    // * 240 + 0.5 = 101.3, truncated to 101.
                                    peak_val[ii] = (int)(((vol[ii] - bottom_noise_filter[ii]) * 240.0) + 0.5/*四捨五入*/);
                                }
                                else
                                    peak_val[ii] = 0;

                                if (peak_val[ii] > 240)
                                {
                                    peak_val[ii] = 240;
                                }
                            }

                            lock (fastConns)
                            if (currentSoundDevice != null && fastConns.Count > 0)
                            {
                                for (int count = 0; count < fastConns.Count; count++)
                                {
                                    // Skips disconnected and low-power devices, and devices
                                    // without six spectrum channels or without an active mb state.
                                    if (fastConns[count].hidDev != null && fastConns[count].hidDev.IsConnected && fastConns[count].is_low_power != 1)
                                    {
                                        fc = fastConns[count];
                                        if (fc.is_mb_actived != 1)
                                        {
                                            continue;
                                        }
                                        if (fc.spec_count != 6)
                                        {
                                            continue;
                                        }

                                        // Global light-sync settings drive every synced device in
                                        // mode 1. Unsynced devices, state 0, use their own gains
                                        // and speeds below.
#if LightSync
                                        if (fc.light_sync_state == 1 && RenraDex.LightSync.NavigationViewModel.Instance.light_sync.mode == 1)
                                        {
                                            // Byte 0 is the packet head and byte 1 is the value 6,
                                            // which matches the six band values that follow from
                                            // byte 8.
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 0] = (byte)8;
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 1] = (byte)6;

                                            double tmp2 = 0;
                                            double tmp3 = 0;

                                            double volume_gain = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.main_gain * 0.1;
                                            for (int kk = 0; kk < 6; kk++)
                                            {
                                                double spec_gain_tmp = 0.0;
                                                switch (kk)
                                                {
                                                    case 0:
                                                        spec_gain_tmp = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_gain1 * 0.1;
                                                        break;
                                                    case 1:
                                                        spec_gain_tmp = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_gain2 * 0.1;
                                                        break;
                                                    case 2:
                                                        spec_gain_tmp = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_gain3 * 0.1;
                                                        break;
                                                    case 3:
                                                        spec_gain_tmp = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_gain4 * 0.1;
                                                        break;
                                                    case 4:
                                                        spec_gain_tmp = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_gain5 * 0.1;
                                                        break;
                                                    case 5:
                                                        spec_gain_tmp = RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_gain6 * 0.1;
                                                        break;
                                                }

                                                // Scales by master gain and per-band gain. Example:
                                                // peak 100, main_gain 5 (gives 0.5) and spec_gain1 2
                                                // (gives 0.2) on band 0 give 100 * 1.5 * (3.0 + 0.2)
                                                // = 480, clamped below to 240.
                                                double peak_val_volume = peak_val[kk] * (1.0 + volume_gain) * (spec_gain_table[kk] + spec_gain_tmp);

                                                if (peak_val_volume > 240.00)
                                                    peak_val_volume = 240.00;

                                                if (peak_val_volume < 0.0)
                                                    peak_val_volume = 0.0;

                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, kk + 8] = (byte)peak_val_volume;

                                                tmp2 += peak_val_volume;
                                                if (kk < 4)
                                                {
                                                    tmp3 += peak_val_volume;
                                                }
                                            }
                                            // Four bands are summed but divided by 3, so the
                                            // average is boosted. Four bands at 90 give 360 / 3 =
                                            // 120; anything over 240 is clamped.
                                            tmp3 /= 3;

                                            if (tmp3 > 240.00)
                                                tmp3 = 240.00;
                                            if (tmp3 < 0.0)
                                                tmp3 = 0.0;
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 7] = (byte)tmp3;

                                            double tmp = 360;
                                            // tmp2 ranges from 0 to 6 * 240 = 1440, so up to 4 *
                                            // 3000 = 12000 is taken off the base speed. Louder
                                            // music gives a smaller value. Example: stream_speed
                                            // 8000 and tmp2 360 give 8000 - 3000 = 5000. The floor
                                            // is 2500.
                                            timehz = (int)(RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.stream_speed - (tmp2 / tmp) * 3000.0);

                                            if (timehz < 2500)
                                                timehz = 2500;
                                            // The 16-bit value is stored low byte first in bytes 2
                                            // and 3; the floor keeps it positive before the
                                            // shifts.
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 2] = (byte)timehz;
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 3] = (byte)(timehz >> 8);

                                            // Same loudness scaling with 250 per 360 of summed
                                            // level. Example: spec_speed 1500 and tmp2 720 give
                                            // 1500 - 500 = 1000. The floor is 800, and the value
                                            // is stored low byte first in bytes 4 and 5.
                                            int spec_speed = (int)(RenraDex.LightSync.NavigationViewModel.Instance.light_sync.eq.spec_speed - (tmp2 / tmp) * 250.0);

                                            if (spec_speed < 800)
                                                spec_speed = 800;
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 4] = (byte)spec_speed;
                                            fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 5] = (byte)(spec_speed >> 8);

                                            // The row is committed only while MainEnabled is set.
                                            // Otherwise writeAddr stays put and the next frame
                                            // overwrites the same row.
                                            if (MainWindowViewModel.Instance.MainEnabled)
                                            {
                                                fc.hidDev.eqSendBuf.writeAddr++;
                                                // eqSendBuf rows form a 64-entry ring; after row 63
                                                // writing wraps to row 0.
                                                fc.hidDev.eqSendBuf.writeAddr %= 64;
                                            }
                                        }
                                        else
#endif
                                        if (fc.light_sync_state == 0)
                                        {
                                            // Per-device sending happens only in mb_mode 1, or in
                                            // mode 13 with CurAssoMode 1.
                                            if ((fc.mb_mode == 1) || (fc.mb_mode == 13 && fc.CurAssoMode == 1))
                                            {
                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 0] = (byte)8;

                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 1] = (byte)6;


                                                double volume_gain = fc.main_gain * 0.1;


                                                double tmp2 = 0;

                                                double tmp3 = 0;

                                                for (int kk = 0; kk < 6; kk++)
                                                {
                                                    double spec_gain_tmp = 0.0;


                                                    // Without a per-device gain array, only
                                                    // spec_gain_table applies to each band.
                                                    if (fc.spec_gain != null)

                                                        spec_gain_tmp = fc.spec_gain[kk] * 0.1;

                                                    double peak_val_volume = peak_val[kk] * (1.0 + volume_gain) * (spec_gain_table[kk] + spec_gain_tmp);

                                                    if (peak_val_volume > 240.00)
                                                        peak_val_volume = 240.00;

                                                    if (peak_val_volume < 0.0)
                                                        peak_val_volume = 0.0;

                                                    fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, kk + 8] = (byte)peak_val_volume;

                                                    tmp2 += peak_val_volume;
                                                    if (kk < 4)
                                                    {
                                                        if (kk == 0)
                                                        {
                                                            // Weights 1.4, 0.9, 0.9 and 0.6 sum to 3.8, so equal
                                                            // levels of 100 give 380 / 3, about 126.
                                                            tmp3 += peak_val_volume * 1.4;
                                                        }
                                                        else if (kk == 3)
                                                        {
                                                            tmp3 += peak_val_volume * 0.6;
                                                        }
                                                        else
                                                        {
                                                            tmp3 += peak_val_volume * 0.9;
                                                        }
                                                    }
                                                }
                                                tmp3 /= 3;


                                                if (tmp3 > 240.00)

                                                    tmp3 = 240.00;

                                                if (tmp3 < 0.0)

                                                    tmp3 = 0.0;


                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 7] = (byte)tmp3;


                                                double tmp = 360;

                                                timehz = (int)(fc.eq_stream_speed - (tmp2 / tmp) * 3000.0);

                                                if (timehz < 2500)
                                                    timehz = 2500;

                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 2] = (byte)timehz;

                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 3] = (byte)(timehz >> 8);


                                                int spec_speed = (int)(fc.eq_spec_style - (tmp2 / tmp) * 250.0);

                                                if (spec_speed < 800)
                                                    spec_speed = 800;

                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 4] = (byte)spec_speed;

                                                fc.hidDev.eqSendBuf.data[fc.hidDev.eqSendBuf.writeAddr, 5] = (byte)(spec_speed >> 8);


                                                if (MainWindowViewModel.Instance.MainEnabled)
                                                {

                                                    fc.hidDev.eqSendBuf.writeAddr++;

                                                    fc.hidDev.eqSendBuf.writeAddr %= 64;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // About 30 analysis frames per second, apart from the time spent processing.
                Thread.Sleep(33);
            }
        }
        #endregion
        #region AudioDeviceList
        public class AudioDevice
        {
            private string id = null;
            private string name = null;

            public string ID
            {
                get{ return id; }
                set{ id = value; }
            }

            public string Name
            {
                get{return name;}
                set{name = value;}
            }
        }


        public int _selectedAudioIndex = -1;

        #region EQ
        /// <summary>
        /// Byte offsets inside one send row: head at 0, master at 1, main speed at 2 and 4, the
        /// averaged value at 7, and band data from 8.
        /// </summary>
        public enum EQ_INDEX
        {
            PACK_HEAD = 0,
            MASTER = 1,
            MAIN_SPEED1 = 2,//主速度
            MAIN_SPEED2 = 4,
            SPEC4_AVER = 7,
            SPEC_DATA = 8,
        }

        /// <summary>
        /// Base per-band multipliers. User gains, scaled by 0.1, are added to these before the
        /// multiplication.
        /// </summary>
        private double[] spec_gain_table = new double[] { 3.0, 2.6, 2.4, 2.6, 2.7, 4.5 };

        /// <summary>
        /// Per-band noise floors on the square-rooted magnitude. A band at or below its floor
        /// yields 0.
        /// </summary>
        private readonly double[] bottom_noise_filter = new double[]
        {
        0.0800, 0.0500, 0.0300, 0.0000, 0.0000, 0.0000
        };

        /// <summary>
        /// Last bin index of each of the six bands. Entries must increase and the last must equal
        /// EndFreqPos for a frame to complete.
        /// </summary>
        private uint[] FreqTables = new uint[] { 4, 8, 20, 42, 94, 465 };

        private uint[] FreqTables32 = new uint[]
        {
        4, 8, 12, 17, 21, 26, 31, 36, 42, 48, 53, 60, 66, 73, 80, 88,
        96, 104, 114, 123, 134, 146, 158, 172, 188, 206, 226, 250, 280, 318, 372, 465
        };

        private int timehz = 5000;

        private Random random = new Random();

        readonly DispatcherTimer fftTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        /// <summary>
        /// FFT1024 returns 512 floats, matching the size of the fft buffer.
        /// </summary>
        readonly int chanFFT = (int)BASSData.BASS_DATA_FFT1024;

        int StartFreqPos;  //frequency positon
        int EndFreqPos;
        int FrequenceHZ = 44100;
        public int ActiveStreamHandle { get { return mixer_stream; } protected set{int oldVal = mixer_stream; mixer_stream = value; if (oldVal != mixer_stream) OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(4726)); } }
        int mixer_stream = 0;
        bool currChanIsMixer = false;
        bool Is_mini_desktop_was_created = false;
        IntPtr windowHandle;
        long lastTick;
        double currentVolume;
        ushort packetIndex;

        float[] fft = new float[512]; // fft data buffer

        public int GetFFTFrequencyIndex(int frequency)
        {
            return Utils.FFTFrequency2Index(frequency, 1024, FrequenceHZ);
        }



        public bool GetFFTData(float[] fftDataBuffer)
        {
            // When it returns false, the buffer keeps the previous frame's contents, and the
            // render loop still uses them.
            if (currChanIsMixer)
                return false;

            return Bass.BASS_ChannelGetData(ActiveStreamHandle, fftDataBuffer, this.chanFFT) > 0;
        }
	#endregion

        #region fields data for diy_eq
        private string testValue;
        public string TestValue  //must add public for access
        {
            get { return testValue; }
            set 
            { 
                testValue = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(4270));
            }
        }
        #endregion

        private Thread ThreadFFT;
        private Thread AudioCheck;

        private void StartBassFFT()
        {
            ThreadFFT = new Thread(fftData_Thread);
            ThreadFFT.Priority = ThreadPriority.AboveNormal;
            ThreadFFT.Start();
        }

        private void enumerateAudioFileDevice()
        {
            AudioCheck = new Thread(eqBarRenderFFTData);
            AudioCheck.Priority = ThreadPriority.AboveNormal;
            AudioCheck.IsBackground = true;
            AudioCheck.Start();
        }

        private void fftData_Thread()
        {
            while (true)
            {
                InitBasssoundDevice();
                Thread.Sleep(1000);
            }
        }
        #endregion

        #region BassRecording

        private RECORDPROC recProc;
        // recording device
        private string soundId = "";
        private string soundName = "";
        private string soundDriver = "";
        private BASS_DEVICEINFO[] soundDevice = null;
        BASS_DEVICEINFO[] devices = null;
        private BASS_DEVICEINFO currentSoundDevice = null;
        private BASS_DEVICEINFO LastDevice = null;
        private int soundDeviceIndex = -1;
        private int lastDeviceIndex = -1;
        /// <summary>
        /// Returning true tells BASS to keep recording.
        /// </summary>
        public bool proc(int handle, IntPtr buffer, int length, IntPtr user)
        {
            return true; // continue recording
        }

        /// <summary>
        /// Returns -1 if there is no default playback device or no recording device matches it.
        /// </summary>
        private int GetSoundDeviceIndex()
        {
            soundId = "";
            soundName = "";
            soundDriver = "";

            soundDevice = Bass.BASS_GetDeviceInfos();
            if (soundDevice != null)
            {
                for (int i = 0; i < soundDevice.Length; ++i)
                {
                    if (soundDevice[i].IsDefault)
                    {
                        soundId = soundDevice[i].id;
                        soundName = soundDevice[i].name;
                        soundDriver = soundDevice[i].driver;
                    }
                }
            }


            soundDevice = Bass.BASS_RecordGetDeviceInfos();
            soundDeviceIndex = -1;

            // Picks the recording device whose id, name and driver all equal the default playback
            // device's. If none matches, the result is -1.
            if ((soundDevice != null) && (soundId != ""))
            {
                for (int i = 0; i < soundDevice.Length; i++)
                {
                    if ((soundDevice[i].id == soundId) && (soundDevice[i].name == soundName) && (soundDevice[i].driver == soundDriver))
                    {
                        soundDeviceIndex = i;
                        break;
                    }
                }
            }
            return soundDeviceIndex;
        }

        /// <summary>
        /// Polled about once a second. Recording restarts only when the matched device id changes,
        /// and stops when no device matches.
        /// </summary>
        private void InitBasssoundDevice()
        {
            bool needStart = false;
            bool needStop = false;
            int tmpSoundIndex = GetSoundDeviceIndex();
            if (tmpSoundIndex != -1)
            {
                currentSoundDevice = soundDevice[tmpSoundIndex];
                if (LastDevice != null)
                {
                    if (currentSoundDevice.id != LastDevice.id)
                    {
                        needStart = true;
                        needStop = true;
                    }
                }
                else
                {
                    needStart = true;
                }
            }
            else
            {
                currentSoundDevice = null;
                if (LastDevice != null)
                {
                    needStop = true;
                }
            }

            if (needStop)
            {
                if (ActiveStreamHandle != 0)
                {
                    Bass.BASS_ChannelStop(ActiveStreamHandle);
                }
                LastDevice = null;
            }

            if (needStart)
            {
                if (!Bass.BASS_RecordInit(tmpSoundIndex))
                {
                    // An already-initialised device is accepted silently; any other init failure
                    // is shown.
                    if (Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
                    {
                        System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(4610));
                    }
                }

                if (!Bass.BASS_RecordSetDevice(tmpSoundIndex))
                {
                    System.Windows.MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(4624));
                }

                // 44100 Hz stereo, matching FrequenceHZ, which the FFT bin mapping relies on.
                ActiveStreamHandle = Bass.BASS_RecordStart(FrequenceHZ, 2, BASSFlag.BASS_DEFAULT, recProc, windowHandle);
            }



            // Recorded even when null, so a later reappearance triggers a fresh start.
            LastDevice = currentSoundDevice;

            if (currentSoundDevice == null)
            {
                Thread.Sleep(1000);
            }
        }


        public void Initialize(IntPtr handle)
        {
            windowHandle = handle;
            // 20 kHz maps to about bin 464, and plus 1 gives 465, the final FreqTables entry. 20
            // Hz maps to bin 0.
            EndFreqPos = Math.Min(GetFFTFrequencyIndex(20000) + 1, 1023);
            StartFreqPos = Math.Min(GetFFTFrequencyIndex(20), 1023);


            // The delegate is kept in a field so it stays alive while native BASS code holds it as
            // the record callback.
            if (recProc == null)
            {
                recProc = new RECORDPROC(proc);
            }

            GetSoundDeviceIndex();

            StartBassFFT();


            enumerateAudioFileDevice();

            if (Bass.BASS_RecordGetDeviceCount() <= 0)
            {
                MessageBox.Show(ObfuscatorRuntime.HiddenStrings.Get(4644), ObfuscatorRuntime.HiddenStrings.Get(4718));
            }
        }

        List<FastConn> fastConns = new List<FastConn>();

        /// <summary>
        /// Duplicates are ignored, so each device receives at most one row per frame.
        /// </summary>
        public void Connect(FastConn fc)
        {
            lock (fastConns)
            {
                if (!fastConns.Contains(fc))
                    fastConns.Add(fc);
            }
        }

        public void DisConnect(FastConn fc)
        {
            lock (fastConns)
            {
                if (fastConns.Contains(fc))
                    fastConns.Remove(fc);
            }
        }

    }
#endregion
}
