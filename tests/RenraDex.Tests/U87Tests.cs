using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.U87;
using Xunit;

namespace RenraDex.Tests
{
	public class U87Tests
	{
		// A U87 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("u87") { hidDev = dev });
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
				nav.HidRcvProc("u87", ref d);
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
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 0x34; cfg[9] = 0x12; cfg[13] = 9;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(9, nav.devCfg.mtGradientSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LIGHT_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void AReplyPacketThatDoesNotFitIsDroppedAndTheChainWaits()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = 8; d[3] = (byte)INIT_CMD.DEV_INIT; d[4] = 1; d[6] = 1; d[8] = 13;
			nav.HidRcvProc("u87", ref d);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void ColourMapFillsEveryLedOverEightyFivePacketsAndGoesOnToTheMixEnterCrc()
		{
			var (nav, dev) = OpenPage();
			var mt = new byte[1020];
			int last = (16 * 6 + 5) * 10;
			mt[last] = 1; mt[last + 1] = 2; mt[last + 5] = 0x80; mt[last + 9] = 0x40;

			Send(nav, INIT_CMD.MT_INIT, mt);

			Assert.Equal(1, nav.mixTop.led[16, 5].actived);
			Assert.Equal(2, nav.mixTop.led[16, 5].mode);
			Assert.Equal(0x80, nav.mixTop.led[16, 5].normally.b);
			Assert.Equal(0x40, nav.mixTop.led[16, 5].breath.b);
			Assert.Equal((byte)INIT_CMD.ME_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void LayerKeysAreReadFourBytesEachAndTheChainGoesOnToTheDongleConfig()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.LAYER_KEY_INIT, new byte[] { 1, 5, 7, 1, 0, 0, 0, 0, 0, 0, 0, 0, 1, 2, 3, 0 });

			Assert.Equal(new byte[] { 1, 5, 7, 1 }, new[] { nav.layer_key[0].is_actived, nav.layer_key[0].row, nav.layer_key[0].col, nav.layer_key[0].is_up_trig });
			Assert.Equal(3, nav.layer_key[3].col);
			Assert.Equal((byte)INIT_CMD.G24_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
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
		public void FastConnectReplyHandsModeAndEqToTheConnection()
		{
			var fc = new FastConn("u87");
			var f = new byte[20];
			f[2] = 0x10; f[3] = 1; f[4] = 5; f[5] = 0x22; f[6] = 0x11; f[10] = 0xFE; f[16] = 0xFF; f[17] = 1;

			NavigationViewModel.FastConnState(fc, f);

			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(5, fc.mb_mode);
			Assert.Equal(0x1122, fc.eq_stream_speed);
			Assert.Equal(-2, fc.main_gain);
			Assert.Equal(-1, fc.spec_gain[5]);
			Assert.Equal(1, fc.light_sync_state);
		}

		[Fact]
		public void ACloneKeepsTheComboModeFlag()
		{
			Assert.Equal(1, new ComboKey { isComboMode = 1 }.Clone().isComboMode);
		}

		// Loading the donut page runs OPEN.
		[Fact]
		public void DonutPageOpensOnLoad()
		{
			var page = new MB_DonutViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// The stream and wind pages show and set (and their reports send) their own direction; the ladder's stays.
		[Fact]
		public void StreamAndWindPagesKeepTheirOwnDirection()
		{
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.mixButtom.ladder.dir = 1; nav.mixButtom.stream.dir = 2; nav.mixButtom.wind.dir = 3;
			var stream = new MB_StreamViewModel();
			var wind = new MB_WindViewModel();
			Assert.Equal(new byte[] { 2, 3 }, new[] { stream.Dir, wind.Dir });
			stream.Dir = 0; wind.Dir = 0;
			Assert.Equal(1, nav.mixButtom.ladder.dir);
		}
	}
}
