using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex;
using Un4seen.Bass;
using Xunit;

namespace RenraDex.Tests
{
    // Music EQ: the engines' band and speed maths on a known spectrum, and MixEQ's device file.
    public class EqTests
    {
        private static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
        }

        private static object Get(object o, string field)
        {
            return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        // A keyboard in EQ mode whose rows land in a 64-row ring; the row stays at 0 while MainEnabled is off.
        private static FastConn Keyboard(byte specCount, sbyte mainGain, sbyte[] specGain)
        {
            USBLib.UsbDevice dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
            dev.IsConnected = true;
            dev.eqSendBuf.data = new byte[64, 20];
            FastConn fc = new FastConn("eq");
            fc.hidDev = dev;
            fc.is_mb_actived = 1;
            fc.mb_mode = 1;
            fc.spec_count = specCount;
            fc.main_gain = mainGain;
            fc.spec_gain = specGain;
            return fc;
        }

        // Runs the engine's analysis loop on the spectrum already in its buffer until a row is written.
        private static byte[] FirstRow(object engine, string loop, FastConn fc, int count)
        {
            MainWindowViewModel.Instance.MainEnabled = false;
            Thread t = new Thread(() => engine.GetType().GetMethod(loop, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(engine, null));
            t.IsBackground = true;
            t.Start();
            for (int i = 0; i < 100 && fc.hidDev.eqSendBuf.data[0, 0] == 0; i++)
                Thread.Sleep(20);
            Thread.Sleep(100);
            byte[] row = new byte[count];
            Buffer.BlockCopy(fc.hidDev.eqSendBuf.data, 0, row, 0, count);
            return row;
        }

        [Fact]
        public void CommonMusicRowHasBandsAverageAndSpeeds()
        {
            CommonMusic cm = new CommonMusic();
            Set(cm, "currChanIsMixer", true);   // keeps the spectrum set below
            Set(cm, "StartFreqPos", 0);
            Set(cm, "EndFreqPos", 465);
            Set(cm, "currentSoundDevice", new BASS_DEVICEINFO());
            float[] fft = (float[])Get(cm, "fft");
            fft[2] = 0.25f; fft[6] = 0.0625f; fft[15] = 0.015625f; fft[30] = 0.015625f; fft[60] = 0.0625f; fft[300] = 0.015625f;
            FastConn fc = Keyboard(6, 3, new sbyte[] { 0, 3, 0, -5, 0, 1 });
            fc.eq_stream_speed = 12000;
            fc.eq_spec_style = 1500;
            cm.Connect(fc);

            byte[] row = FirstRow(cm, "eqBarRenderFFTData", fc, 14);

            // peaks 101 48 23 30 60 30 (floor taken off, x240), x1.3 x (table + gain/10), clamped to 240;
            // byte 7 = (1.4 b0 + .9 b1 + .9 b2 + .6 b3) / 3; sum 964.62 gives 12000 - 8038.5 and 1500 - 669.875.
            Assert.Equal(new byte[] { 8, 6, 3961 & 0xFF, 3961 >> 8, 830 & 0xFF, 830 >> 8, 0, 204, 240, 180, 71, 81, 210, 179 }, row);
        }

        [Fact]
        public void MixEqSixBandRowTakesFloorsAndGains()
        {
            MixEQ eq = new MixEQ();
            Set(eq, "is_paused", true);   // keeps the spectrum set below
            Set(eq, "fft_int1", 1);
            Set(eq, "fft_int2", 930);
            Set(eq, "curr_dev", new BASS_DEVICEINFO());
            float[] fft = (float[])Get(eq, "fft_buffer");
            fft[3] = 0.125f; fft[7] = 0.0625f; fft[10] = 0.25f; fft[50] = 0.03125f; fft[900] = 0.5f;
            FastConn fc = Keyboard(6, 2, new sbyte[] { 0, 0, 0, 0, 5, 0 });
            eq.Connect(fc);

            byte[] row = FirstRow(eq, "peakHandle", fc, 8);

            // peak x (5 + 2 x .2 + gain x .1) x 255, less 12 8 4 4 0 0, within 0..255; band 3 is silent.
            Assert.Equal(new byte[] { 8, 38, 160, 78, 255, 0, 47, 255 }, row);
        }

        // A keyboard whose band gains are not read yet: MixEQ takes them as 0, as CommonMusic does, and its loop runs on.
        [Fact]
        public void MixEqRowWithNoGainsReadYet()
        {
            MixEQ eq = new MixEQ();
            Set(eq, "is_paused", true);
            Set(eq, "fft_int1", 1);
            Set(eq, "fft_int2", 930);
            Set(eq, "curr_dev", new BASS_DEVICEINFO());
            float[] fft = (float[])Get(eq, "fft_buffer");
            fft[3] = 0.125f; fft[7] = 0.0625f; fft[10] = 0.25f; fft[50] = 0.03125f; fft[900] = 0.5f;
            FastConn fc = Keyboard(6, 2, null);
            eq.Connect(fc);

            byte[] row = FirstRow(eq, "peakHandle", fc, 8);

            Assert.Equal(new byte[] { 8, 38, 160, 78, 255, 0, 43, 255 }, row);
        }

        // With no eq.ini the capture follows the default device (manual off), as CommonMusic always does.
        [Fact]
        public void MissingDeviceFileReadsAsManualOff()
        {
            MainWindowViewModel.Instance.eqFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "eq.ini");
            MixEQ eq = new MixEQ();

            typeof(MixEQ).GetMethod("loadCurrentXmlConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(eq, null);

            Assert.False(eq._is_device_manual);
        }

        [Fact]
        public void DeviceFileReadsBackWhatSettingsWrote()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            MainWindowViewModel.Instance.mainFolderPath = dir;
            MainWindowViewModel.Instance.eqFilePath = Path.Combine(dir, "eq.ini");

            MixEQ saved = new MixEQ();
            saved.SelectionDevice = new MixEQ.SoundDevice("扬声器 (USB Audio)", "drv", "{0.0.0.00000000}.{42}");
            saved.IsDeviceManual = true;

            MixEQ read = new MixEQ();
            read._is_device_manual = false;
            typeof(MixEQ).GetMethod("loadCurrentXmlConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(read, null);

            Assert.True(read._is_device_manual);
            Assert.Equal("扬声器 (USB Audio)", read.manual_device_name);
            Assert.Equal("drv", read.manual_device_driver);
            Assert.Equal("{0.0.0.00000000}.{42}", read.manual_device_id);
            Directory.Delete(dir, true);
        }

        // Each model's EQ page shows the inverse of MixEQ's manual flag in its automatic-device box and sets it inverted.
        [Fact]
        public void EqPagesAutomaticDeviceIsTheInverseOfManual()
        {
            bool was = MixEQ.Instance._is_device_manual;
            foreach (Type t in new[] { typeof(Keyboard.LT64.MB_EqViewModel), typeof(Keyboard.M64F.MB_EqViewModel), typeof(Keyboard.M96F.MB_EqViewModel),
                typeof(Keyboard.Mix96.MB_EqViewModel), typeof(Keyboard.SK75.MB_EqViewModel), typeof(Keyboard.U87.MB_EqViewModel),
                typeof(Keyboard.MC65.MB_EqViewModel), typeof(Keyboard.ID68.MB_EqViewModel), typeof(Keyboard.LT67.MB_EqViewModel), typeof(Keyboard.M75F.MB_EqViewModel), typeof(Keyboard.U98.MB_EqViewModel) })
            {
                object eq = FormatterServices.GetUninitializedObject(t);
                PropertyInfo auto = t.GetProperty("IsSoundDeviceAuto");
                MixEQ.Instance._is_device_manual = true;
                Assert.False((bool)auto.GetValue(eq), t.FullName);
                auto.SetValue(eq, true);
                Assert.False(MixEQ.Instance._is_device_manual, t.FullName);
            }
            MixEQ.Instance._is_device_manual = was;
        }
    }
}
