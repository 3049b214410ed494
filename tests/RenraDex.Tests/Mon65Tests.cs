using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.Mon65;
using Xunit;

namespace RenraDex.Tests
{
	public class Mon65Tests
	{
		// A Mon65 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("mon65") { hidDev = dev });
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
				d[1] = 8; d[3] = (byte)stage; d[4] = (byte)all; d[6] = (byte)n;
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("mon65", ref d);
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
		public void DeviceConfigOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[6] = 0x14; cfg[8] = 0x34; cfg[9] = 0x12; cfg[13] = 9;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(9, nav.devCfg.mtGradientSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void AReplyPacketThatDoesNotFitIsDroppedAndTheChainWaits()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = 8; d[3] = (byte)INIT_CMD.DEV_INIT; d[4] = 1; d[6] = 1; d[8] = 13;
			nav.HidRcvProc("mon65", ref d);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void TopLightTableFillsEveryLedAndTheChainGoesOnToTheMixEnterCrc()
		{
			var (nav, dev) = OpenPage();
			var mt = new byte[160];
			mt[19 * 8] = 1; mt[19 * 8 + 1] = 2; mt[19 * 8 + 4] = 0x80; mt[19 * 8 + 7] = 0x40;

			Send(nav, INIT_CMD.MT_INIT, mt);

			Assert.Equal(1, nav.mixTop.led[19, 0].actived);
			Assert.Equal(2, nav.mixTop.led[19, 0].mode);
			Assert.Equal(0x80, nav.mixTop.led[19, 0].normally.b);
			Assert.Equal(0x40, nav.mixTop.led[19, 0].breath.b);
			Assert.Equal((byte)INIT_CMD.ME_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void SettingsRowCarriesTheDeviceConfig()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.keyDelay = 8; nav.devCfg.meSpreadSpeed = 0x0312; nav.devCfg.circleSync = 1;
			nav.Bright = 300;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 14);
			Assert.Equal(new byte[] { 8, 2 }, new[] { row[0], row[1] });
			Assert.Equal(44, row[4]);
			Assert.Equal(1, row[7]);
			Assert.Equal(8, row[9]);
			Assert.Equal(new byte[] { 0x12, 0x03 }, new[] { row[12], row[13] });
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
			var fc = new FastConn("mon65");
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
		public void BacklightRollRowCarriesTheModeAndTheSpeedLowByteFirst()
		{
			var (nav, dev) = OpenPage();
			nav.mixButtom.mode = 7;
			var roll = MB_RollViewModel.Instance = new MB_RollViewModel();
			roll.RollSpeed = 0x0102;

			roll.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 7, 2, 1 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
		}

		[Fact]
		public void ClosingAnEffectPageFromTheBacklightPageClosesTheEffectAndFreesTheNavigation()
		{
			OpenPage();
			var roll = MB_RollViewModel.Instance = new MB_RollViewModel();
			roll.mre = new ManualResetEvent(true);
			roll.IsEnabled = true;
			var mb = MixButtomViewModel.Instance = new MixButtomViewModel();
			mb.PageCmd.Execute("MB_ROLL");

			mb.PageCmd.Execute("SUB_CLOSE");

			Assert.False(roll.IsEnabled);
			Assert.False(roll.mre.WaitOne(0));
			Assert.True(mb.IsNaviEnabled);
		}

		// A device the list does not hold goes away: the selected keyboard stays the one driven.
		[Fact]
		public void LosingADeviceNotInTheListKeepsTheSelection()
		{
			var (nav, dev) = OpenPage();
			nav.fastConnList.Add(new FastConn("mon65-2") { hidDev = dev });
			nav.conn_index = 1;
			var other = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			// Under Mono the handler's first compile can fail on the light-sync page's WPF field; the second call runs it.
			try { nav.Hid_Disconnected(other, EventArgs.Empty); } catch (TypeLoadException) { }

			nav.Hid_Disconnected(other, EventArgs.Empty);

			Assert.Equal(1, nav.conn_index);
			Assert.Equal(2, nav.fastConnList.Count);
		}
	}
}
