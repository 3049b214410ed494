using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.U98;
using Xunit;

namespace RenraDex.Tests
{
	public class U98Tests
	{
		// A U98 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("u98") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// Init reply packets as the device sends them: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = new byte[21];
				d[1] = 8; d[3] = (byte)stage; d[4] = (byte)all; d[5] = (byte)(all >> 8); d[6] = (byte)n; d[7] = (byte)(n >> 8);
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("u98", ref d);
			}
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		[Fact]
		public void DeviceConfigOverTwoPacketsFillsDevCfgAndAsksForTheLightConfig()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 9;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(9, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LIGHT_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void AReplyPacketThatDoesNotFitIsDroppedAndTheChainWaits()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = 8; d[3] = (byte)INIT_CMD.DEV_INIT; d[4] = 1; d[6] = 1; d[8] = 13;
			nav.HidRcvProc("u98", ref d);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void ColourMapFillsAllEighteenColumnsAndGoesOnToTheMixEnterCrc()
		{
			var (nav, dev) = OpenPage();
			var mt = new byte[1080];
			int last = (17 * 6 + 5) * 10;
			mt[last] = 1; mt[last + 1] = 2; mt[last + 5] = 0x80; mt[last + 9] = 0x40;

			Send(nav, INIT_CMD.MT_INIT, mt);

			Assert.Equal(1, nav.mixTop.led[17, 5].actived);
			Assert.Equal(2, nav.mixTop.led[17, 5].mode);
			Assert.Equal(0x80, nav.mixTop.led[17, 5].normally.b);
			Assert.Equal(0x40, nav.mixTop.led[17, 5].breath.b);
			Assert.Equal((byte)INIT_CMD.ME_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void DongleConfigGivesChannelAndAddressAndTheChainGoesOnToTheKeyCrc()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.G24_INIT, new byte[] { 0, 0, 0, 4, 0x2B, 0x1A, 0, 0 });

			Assert.Equal(4, nav.g24.channel);
			Assert.Equal(0x1A2Bu, nav.g24.addr);
			Assert.Equal((byte)INIT_CMD.KEY_M1_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void SettingsRowCarriesTheDeviceConfig()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.keyDelay = 8; nav.devCfg.meSpreadSpeed = 0x0312; nav.devCfg.circleSync = 1; nav.devCfg.multiPlexConfig3 = 6;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 18);
			Assert.Equal(new byte[] { 8, 2 }, new[] { row[0], row[1] });
			Assert.Equal(1, row[7]);
			Assert.Equal(8, row[9]);
			Assert.Equal(new byte[] { 0x12, 0x03 }, new[] { row[12], row[13] });
			Assert.Equal(6, row[17]);
		}

		[Fact]
		public void LeavingThePageQueuesTheSaveAndNoDeviceQueuesNothing()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
			nav.conn_index = -1;
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(1, dev.naviSendBuf.writeAddr);
		}

		[Fact]
		public void DongleChannelRowCarriesTheChannel()
		{
			var (nav, dev) = OpenPage();
			nav.g24.channel = 3;
			new AboutViewModel().PageThread_Proc();
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.G24_SET, 3 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		// The about page's navigation switch is noticed under the name views bind to.
		[Fact]
		public void AboutNaviSwitchIsNoticedUnderItsPropertyName()
		{
			var page = new AboutViewModel();
			var notices = new System.Collections.Generic.List<string>();
			page.PropertyChanged += (s, e) => notices.Add(e.PropertyName);

			page.IsNaviEnabled = false;

			Assert.Equal(new[] { "IsNaviEnabled" }, notices);
		}

		[Fact]
		public void KeyTableMapsKeysToTheGridAndNumpadEnterToItsOwnCell()
		{
			Assert.Equal(new byte[] { 3, 1 }, new[] { KeyList.VK_TO_INDEX[65, 0], KeyList.VK_TO_INDEX[65, 1] });
			byte row = KeyList.VK_TO_INDEX[13, 0], col = KeyList.VK_TO_INDEX[13, 1];
			KeyList.EnterDetected(0x10D, ref row, ref col);
			Assert.Equal(new byte[] { 4, 17 }, new[] { row, col });
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[44, 0], KeyList.VK_TO_INDEX[44, 1]));
		}

		// The stream and wind pages each keep their own direction; neither touches the ladder's.
		[Fact]
		public void StreamAndWindDirectionsAreTheirOwn()
		{
			var (nav, _) = OpenPage();
			new MB_StreamViewModel().Dir = 2;
			new MB_WindViewModel().Dir = 1;
			Assert.Equal(new byte[] { 2, 1, 0 }, new[] { nav.mixButtom.stream.dir, nav.mixButtom.wind.dir, nav.mixButtom.ladder.dir });
			Assert.Equal(2, new MB_StreamViewModel().Dir);
		}
	}
}
