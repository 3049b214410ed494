using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.LightSync;
using Un4seen.Bass;
using Xunit;

namespace RenraDex.Tests
{
	// Light sync: the settings file pair, and the EQ row a synced keyboard gets from the shared gains.
	public class LightSyncTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "ls" + Guid.NewGuid().ToString("N"));

		// A fresh page whose cache lies in a new folder (the page joins its path with backslashes).
		(NavigationViewModel nav, string dir) Page()
		{
			Directory.CreateDirectory(root);
			MainWindowViewModel.Instance.mainFolderPath = Path.Combine(root, "m");
			return (NavigationViewModel.Instance = new NavigationViewModel(), Path.Combine(root, "m") + "\\Cache_Dev\\LightSync");
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void SettingsWrittenAreReadBack()
		{
			var (nav, dir) = Page();
			nav.light_sync.mode = 3;
			nav.light_sync.breath.r = 0x12;
			nav.light_sync.breath.speed1 = 5000;
			nav.light_sync.eq.spec_gain4 = -5;
			nav.light_sync.star.speed2 = 7;
			nav.LightSyncToBinFile();

			var back = NavigationViewModel.Instance = new NavigationViewModel();
			back.BinFileToLightSync();

			Assert.Equal(nav.light_sync, back.light_sync);
		}

		[Fact]
		public void CacheOfAForeignTypeIsRefused()
		{
			var (nav, dir) = Page();
			Directory.CreateDirectory(dir);
			string bin = dir + "\\LightSync.bin";
			using (var s = File.Create(bin))
				new BinaryFormatter().Serialize(s, new System.Collections.ArrayList { "x" });

			var fmt = new BinaryFormatter();
			fmt.Binder = (SerializationBinder)Activator.CreateInstance(typeof(NavigationViewModel).Assembly.GetType("RenraDex.LightSync.LightSyncBinder"));
			using (var s = File.OpenRead(bin))
				Assert.Throws<SerializationException>(() => fmt.Deserialize(s));
		}

		[Fact]
		public void SyncedKeyboardInEqModeTakesTheSharedGainsAndSpeeds()
		{
			var (nav, dir) = Page();
			nav.light_sync.mode = 1;
			nav.light_sync.eq.main_gain = 3;
			nav.light_sync.eq.spec_gain2 = 3;
			nav.light_sync.eq.spec_gain4 = -5;
			nav.light_sync.eq.spec_gain6 = 1;
			nav.light_sync.eq.stream_speed = 12000;
			nav.light_sync.eq.spec_speed = 1500;

			CommonMusic cm = new CommonMusic();
			Set(cm, "currChanIsMixer", true);
			Set(cm, "StartFreqPos", 0);
			Set(cm, "EndFreqPos", 465);
			Set(cm, "currentSoundDevice", new BASS_DEVICEINFO());
			float[] fft = (float[])cm.GetType().GetField("fft", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cm);
			fft[2] = 0.25f; fft[6] = 0.0625f; fft[15] = 0.015625f; fft[30] = 0.015625f; fft[60] = 0.0625f; fft[300] = 0.015625f;
			// The keyboard's own settings (no gain, mb mode 0) would give another row or none.
			USBLib.UsbDevice dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.IsConnected = true;
			dev.eqSendBuf.data = new byte[64, 20];
			FastConn fc = new FastConn("sync") { hidDev = dev, is_mb_actived = 1, spec_count = 6, light_sync_state = 1, spec_gain = new sbyte[6] };
			cm.Connect(fc);

			MainWindowViewModel.Instance.MainEnabled = false;
			Thread t = new Thread(() => cm.GetType().GetMethod("eqBarRenderFFTData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cm, null));
			t.IsBackground = true;
			t.Start();
			for (int i = 0; i < 100 && dev.eqSendBuf.data[0, 0] == 0; i++)
				Thread.Sleep(20);
			Thread.Sleep(100);
			byte[] row = new byte[14];
			Buffer.BlockCopy(dev.eqSendBuf.data, 0, row, 0, 14);

			// The bands and speeds of the keyboard's own EQ row (EqTests) under the shared main gain 3 and band gains;
			// byte 7 is the first four bands summed over 3.
			Assert.Equal(new byte[] { 8, 6, 3961 & 0xFF, 3961 >> 8, 830 & 0xFF, 830 >> 8, 0, 191, 240, 180, 71, 81, 210, 179 }, row);
		}

		static void Set(object o, string field, object value)
		{
			o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
		}
	}

	// A model's fast-connect reply ends by putting its keyboard on the light-sync list; SyncDeviceViewModel holds WPF
	// types, so under Mono that last step throws when it is reached: the reply's own work is done by then.
	static class FastConnectReply
	{
		public static void Send(Action reply)
		{
			try { reply(); } catch (TypeLoadException) { } catch (BadImageFormatException) { }
		}
	}
}
