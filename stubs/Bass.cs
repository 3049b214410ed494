// Stand-in for Bass.Net (namespace Un4seen.Bass) over the native bass.dll, which are not to be had here. It holds
// only the members CommonMusic and MixEQ call and hands the work on to NAudio: the playback devices are the
// WASAPI render endpoints, each recording device is the loopback of one of them (WasapiLoopbackCapture), and
// BASS_ChannelGetData gives the FFT (Hann window, magnitudes) of the latest samples, mixed to mono and taken at
// the rate BASS_RecordStart asked for.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NAudio.CoreAudioApi;
using NAudio.Dsp;
using NAudio.Wave;

namespace Un4seen.Bass
{
    public delegate bool RECORDPROC(int handle, IntPtr buffer, int length, IntPtr user);

    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_HANDLE = 5,
        BASS_ERROR_INIT = 8,
        BASS_ERROR_ALREADY = 14,
        BASS_ERROR_DEVICE = 23,
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
    }

    public enum BASSData
    {
        BASS_DATA_FFT1024 = -2147483646,
        BASS_DATA_FFT2048 = -2147483645,
    }

    public class BASS_DEVICEINFO
    {
        public string name;
        public string driver;
        public string id;
        internal bool isDefault;

        public bool IsDefault { get { return isDefault; } }
    }

    public static class Utils
    {
        /// <summary>The FFT bin nearest to the frequency, at most the last of the length/2 bins.</summary>
        public static int FFTFrequency2Index(int frequency, int length, int samplerate)
        {
            int index = (int)Math.Round((double)length * frequency / samplerate);
            return Math.Min(index, length / 2 - 1);
        }
    }

    public static class Bass
    {
        private class Channel
        {
            public WasapiLoopbackCapture capture;
            public int freq;
            public float[] ring = new float[1 << 16];   // mono samples at the device rate
            public long written;
        }

        [ThreadStatic] private static BASSError error;
        [ThreadStatic] private static int recordDevice;
        private static readonly HashSet<int> initialised = new HashSet<int>();
        private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private static int nextHandle = 1;

        public static BASSError BASS_ErrorGetCode()
        {
            return error;
        }

        /// <summary>The active playback devices; the default one has IsDefault.</summary>
        public static BASS_DEVICEINFO[] BASS_GetDeviceInfos()
        {
            using (MMDeviceEnumerator enumerator = new MMDeviceEnumerator())
            {
                string defaultId = enumerator.HasDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia)
                    ? enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia).ID : null;
                List<BASS_DEVICEINFO> list = new List<BASS_DEVICEINFO>();
                foreach (MMDevice device in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
                {
                    list.Add(new BASS_DEVICEINFO { name = device.FriendlyName, driver = device.DeviceFriendlyName, id = device.ID, isDefault = device.ID == defaultId });
                }
                return list.ToArray();
            }
        }

        /// <summary>The recording devices: the loopback of each playback device, under its id, name and driver.</summary>
        public static BASS_DEVICEINFO[] BASS_RecordGetDeviceInfos()
        {
            return BASS_GetDeviceInfos();
        }

        public static int BASS_RecordGetDeviceCount()
        {
            return BASS_RecordGetDeviceInfos().Length;
        }

        public static bool BASS_RecordInit(int device)
        {
            lock (channels)
            {
                if (device < 0 || device >= BASS_RecordGetDeviceCount()) return Fail(BASSError.BASS_ERROR_DEVICE);
                if (!initialised.Add(device)) return Fail(BASSError.BASS_ERROR_ALREADY);
                recordDevice = device;
                return Ok();
            }
        }

        public static bool BASS_RecordSetDevice(int device)
        {
            lock (channels)
            {
                if (!initialised.Contains(device)) return Fail(BASSError.BASS_ERROR_INIT);
                recordDevice = device;
                return Ok();
            }
        }

        /// <summary>Starts loopback capture of the current recording device; returns the channel handle, or 0.</summary>
        public static int BASS_RecordStart(int freq, int chans, BASSFlag flags, RECORDPROC proc, IntPtr user)
        {
            BASS_DEVICEINFO[] devices = BASS_RecordGetDeviceInfos();
            lock (channels)
            {
                if (!initialised.Contains(recordDevice) || recordDevice >= devices.Length) { Fail(BASSError.BASS_ERROR_INIT); return 0; }
            }
            Channel channel = new Channel { freq = freq };
            using (MMDeviceEnumerator enumerator = new MMDeviceEnumerator())
            {
                channel.capture = new WasapiLoopbackCapture(enumerator.GetDevice(devices[recordDevice].id));
            }
            int handle;
            lock (channels)
            {
                handle = nextHandle++;
                channels[handle] = channel;
            }
            channel.capture.DataAvailable += (s, e) =>
            {
                Store(channel, e.Buffer, e.BytesRecorded);
                if (proc == null) return;
                GCHandle pin = GCHandle.Alloc(e.Buffer, GCHandleType.Pinned);
                bool more = proc(handle, pin.AddrOfPinnedObject(), e.BytesRecorded, user);
                pin.Free();
                if (!more) channel.capture.StopRecording();
            };
            channel.capture.StartRecording();
            Ok();
            return handle;
        }

        public static bool BASS_ChannelStop(int handle)
        {
            Channel channel;
            lock (channels)
            {
                if (!channels.TryGetValue(handle, out channel)) return Fail(BASSError.BASS_ERROR_HANDLE);
                channels.Remove(handle);
            }
            channel.capture.StopRecording();
            channel.capture.Dispose();
            return Ok();
        }

        /// <summary>FFT of the latest samples: length/2 magnitudes into buffer; returns the bytes analysed, or -1.</summary>
        public static int BASS_ChannelGetData(int handle, float[] buffer, int length)
        {
            int n = length == (int)BASSData.BASS_DATA_FFT1024 ? 1024 : length == (int)BASSData.BASS_DATA_FFT2048 ? 2048 : 0;
            Channel channel;
            lock (channels)
            {
                if (!channels.TryGetValue(handle, out channel)) { Fail(BASSError.BASS_ERROR_HANDLE); return -1; }
            }
            if (n == 0) { Fail(BASSError.BASS_ERROR_HANDLE); return -1; }

            Complex[] data = new Complex[n];
            lock (channel)
            {
                // The latest n samples at the asked rate, read from the device-rate ring by linear interpolation.
                double step = (double)channel.capture.WaveFormat.SampleRate / channel.freq;
                double pos = channel.written - 1 - (n - 1) * step;
                for (int i = 0; i < n; i++, pos += step)
                {
                    if (pos < 0 || pos < channel.written - channel.ring.Length) continue;
                    long p = (long)pos;
                    double frac = pos - p;
                    float a = channel.ring[p % channel.ring.Length];
                    float b = channel.ring[(p + 1) % channel.ring.Length];
                    data[i].X = (float)((a + (b - a) * frac) * FastFourierTransform.HannWindow(i, n));
                }
            }
            FastFourierTransform.FFT(true, n == 1024 ? 10 : 11, data);
            // NAudio's forward FFT divides by n; doubled for the one-sided spectrum and for the Hann window's
            // mean of 1/2, a full-scale sine gives about 1 in its bin.
            for (int i = 0; i < n / 2 && i < buffer.Length; i++)
            {
                buffer[i] = (float)(4 * Math.Sqrt(data[i].X * data[i].X + data[i].Y * data[i].Y));
            }
            Ok();
            return n * 4 * channel.capture.WaveFormat.Channels;
        }

        /// <summary>Mixes the captured frames to mono and appends them to the ring.</summary>
        private static void Store(Channel channel, byte[] bytes, int count)
        {
            WaveFormat format = channel.capture.WaveFormat;
            int size = format.BitsPerSample / 8;
            int frame = size * format.Channels;
            lock (channel)
            {
                for (int f = 0; f + frame <= count; f += frame)
                {
                    float sum = 0;
                    for (int c = 0; c < format.Channels; c++)
                    {
                        int o = f + c * size;
                        sum += size == 4 ? BitConverter.ToSingle(bytes, o)
                             : size == 2 ? BitConverter.ToInt16(bytes, o) / 32768f
                             : ((bytes[o] << 8 | bytes[o + 1] << 16 | bytes[o + 2] << 24) >> 8) / 8388608f;
                    }
                    channel.ring[channel.written % channel.ring.Length] = sum / format.Channels;
                    channel.written++;
                }
            }
        }

        private static bool Ok()
        {
            error = BASSError.BASS_OK;
            return true;
        }

        private static bool Fail(BASSError code)
        {
            error = code;
            return false;
        }
    }
}
