using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.SK75;
using Xunit;

namespace RenraDex.Tests
{
	public class SK75Tests
	{
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 65];
			dev.naviSendBuf.data = new byte[8, 65];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("sk75") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply pack: report id, 08 00 <stage>, pack count, pack number, last size, payload from offset 9.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload)
		{
			var data = new byte[65];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all;
			data[6] = (byte)cur;
			data[8] = (byte)payload.Length;
			Array.Copy(payload, 0, data, 9, payload.Length);
			return data;
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		// The pages built into the program, by pack path ("keyboard/sk75/navipage.baml").
		static string[] BuiltPages()
		{
			using (var reader = new ResourceReader(typeof(NavigationViewModel).Assembly.GetManifestResourceStream("RenraDex.g.resources")))
				return reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToArray();
		}

		// The pack path a Frame on the page at host shows for uri.
		static string Resolved(string host, Uri uri) =>
			new Uri(new Uri("http://p/" + host), uri.ToString()).AbsolutePath.TrimStart('/').ToLowerInvariant().Replace(".xaml", ".baml");

		[Fact]
		public void DevInitReplyFillsDevCfgAndAsksForLight()
		{
			var (nav, dev) = OpenPage();
			var data = Reply(INIT_CMD.DEV_INIT, 1, 0, new byte[] { 1, 2, 77, 0, 0, 0, 0, 0, 5 });
			nav.HidRcvProc("sk75", ref data);
			Assert.Equal(77, nav.devCfg.bright);
			Assert.Equal(5, nav.devCfg.keyDelay);
			Assert.Equal((byte)INIT_CMD.LIGHT_INIT, dev.sendBuf.data[0, 2]);
		}

		[Fact]
		public void PacksOfOneStepAreJoinedInOrder()
		{
			var buf = new byte[200];
			var first = new byte[64]; first[3] = 2; first[5] = 0; first[8] = 0xAA;
			var second = new byte[64]; second[3] = 2; second[5] = 1; second[7] = 1; second[8] = 0xBB; second[9] = 0xCC;
			Assert.False(NavigationViewModel.InitPack(first, buf));
			Assert.True(NavigationViewModel.InitPack(second, buf));
			Assert.Equal(0xAA, buf[0]);
			Assert.Equal(0xBB, buf[56]);
			Assert.Equal(0, buf[57]);
		}

		[Fact]
		public void PageThreadSendsDevCfgRow()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 9;
			nav.devCfg.keyDelay = 3;
			nav.PageThread_Proc();
			Assert.Equal(0x08, dev.naviSendBuf.data[0, 0]);
			Assert.Equal(0x02, dev.naviSendBuf.data[0, 1]);
			Assert.Equal(9, dev.naviSendBuf.data[0, 4]);
			Assert.Equal(3, dev.naviSendBuf.data[0, 10]);
			Assert.Equal(1, (int)dev.naviSendBuf.writeAddr);
		}

		[Fact]
		public void UnloadSaveQueuesDriverEnd()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(0xF2, dev.naviSendBuf.data[0, 1]);
		}

		[Fact]
		public void RepliesOfAnotherMasterAreIgnored()
		{
			var (nav, dev) = OpenPage();
			var data = Reply(INIT_CMD.DEV_INIT, 1, 0, new byte[] { 1, 2, 77 });
			data[2] = (byte)MASTER_CMD.BAT;
			nav.HidRcvProc("sk75", ref data);
			Assert.Equal(0, nav.devCfg.bright);
			Assert.Equal(0, (int)dev.sendBuf.writeAddr);
		}

		// Switching circle sync on closes the open effect page (SUB_CLOSE) and gives navigation back.
		[Fact]
		public void CircleSyncClosesTheOpenEffectPage()
		{
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			var circle = MixCircleViewModel.Instance;
			circle.PageCmd.Execute("MC_STREAM");
			MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
			nav.MC_Sync = true;
			Assert.True(circle.IsNaviEnabled);
			Assert.False(MC_StreamViewModel.Instance.IsEnabled);
		}

		// Each effect a host page lists opens a page the program holds, at the path the host's Frame resolves
		// (MixButtomViewModel names MB_AssociateViewModel, which holds a WPF dialog, so it can't load here).
		[Fact]
		public void EffectPagesOfTheHostsAreInTheProgram()
		{
			var pages = BuiltPages();
			NavigationViewModel.Instance = new NavigationViewModel();
			foreach (var (host, vm, cmds) in new (string, Helpers.ViewModelBase, Type)[]
			{
				("Keyboard/SK75/Pages/Mix/SK75/Circle/Circle_Page.xaml", new MixCircleViewModel(), typeof(MixCirclePageCmd)),
				("Keyboard/SK75/Pages/Mix/SK75/Wheel/MC_Page.xaml", new MixWheelViewModel(), typeof(MixWheelPageCmd)),
			})
				foreach (var cmd in Enum.GetNames(cmds).Where(c => c.StartsWith("M")))
				{
					vm.PageCmd.Execute(cmd);
					Assert.Contains(Resolved(host, vm.CurPage), pages);
				}
		}

		// A fast-connect reply: its head, then the device state at FAST_CONN_CMD_INDEX offsets.
		static byte[] FastConnect(int at, params byte[] values)
		{
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			Array.Copy(values, 0, d, 1 + at, values.Length);
			return d;
		}

		[Fact]
		public void FastConnectReplyHandsTheEqSettingsToTheConnection()
		{
			var (nav, dev) = OpenPage();
			var d = FastConnect((int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_COUNT, 6, 0xFE, 1, 2, 3, 4, 5, 0xFF);
			FastConnectReply.Send(() => nav.HidRcvProc("sk75", ref d));
			FastConn fc = nav.fastConnList[0];
			Assert.Equal(6, fc.spec_count);
			Assert.Equal(-2, fc.main_gain);
			Assert.Equal(new sbyte[] { 1, 2, 3, 4, 5, -1 }, fc.spec_gain);
		}

		[Fact]
		public void EqPageRowCarriesSpeedModeAndGainsAndModeTwoGivesEighteenBands()
		{
			var (nav, dev) = OpenPage();
			var d = FastConnect(0);
			FastConnectReply.Send(() => nav.HidRcvProc("sk75", ref d));
			var page = new MB_EqViewModel();
			nav.MB_Mode = (int)MB_MODE_CMD.EQ;
			page.StreamSpeed = 0x01F4;
			page.EqMode = 2;
			page.MainGain = -1;
			page.SpecGain6 = 3;
			page.PageThread_Proc();
			var row = LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 17);
			Assert.Equal(new byte[] { 8, 5, (byte)MB_MODE_CMD.EQ, 0, 0xF4, 0x01 }, row.Take(6));
			Assert.Equal(2, row[8]);
			Assert.Equal(0xFF, row[10]);
			Assert.Equal(3, row[16]);
			Assert.Equal(18, nav.fastConnList[0].spec_count);
			page.EqMode = 1;
			Assert.Equal(6, nav.fastConnList[0].spec_count);
		}

		[Fact]
		public void CircleStarRowCarriesItsModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var page = new MC_StarViewModel();
			page.StarSpeed = 0x01F4;
			page.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 11, 0, 6, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 6));
		}

		[Fact]
		public void WheelStreamRowCarriesItsModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var page = new MW_StreamViewModel();
			page.StreamSpeed = 0x20;
			page.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 0x10, 0, 3, 0x20, 0 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 6));
		}

		// The setting page's saturation goes in its own row; its drive buttons set the mode bits of the device-config row.
		[Fact]
		public void SettingPageSendsSaturationAndSetsTheDriveInTheDeviceConfig()
		{
			var (nav, dev) = OpenPage();
			var page = new SettingViewModel();
			page.BaoHe_R = 1; page.BaoHe_G = 2; page.BaoHe_B = 3;
			page.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 18, 1, 2, 3 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
			page.PageCmd.Execute("PWM");
			nav.PageThread_Proc();
			Assert.Equal(3 << 4, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 3)[2] & 0x30);
		}

		[Fact]
		public void AboutPageSendsTheRadioChannel()
		{
			var (nav, dev) = OpenPage();
			var page = new AboutViewModel();
			page.G24_Channel = 5;
			page.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 0x0F, 5 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}
	}
}
