using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.GD64S;
using Xunit;

namespace RenraDex.Tests
{
	public class GD64STests
	{
		// An GD64S on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("gd64s") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet as the device sends it: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload, int from)
		{
			var data = new byte[21];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all;
			data[6] = (byte)cur;
			int len = Math.Min(12, payload.Length - from);
			data[8] = (byte)len;
			Array.Copy(payload, from, data, 9, len);
			return data;
		}

		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = Reply(stage, all, n, payload, (n - 1) * 12);
				nav.HidRcvProc("gd64s", ref d);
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
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[6] = 0x15; cfg[8] = 0x34; cfg[9] = 0x12;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void MixEnterTableKeepsItsHeaderApartFromTheCells()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 14 * 5 * size];
			table[6] = 4; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (13 * 5 + 4) * size;               // last cell
			table[c + 1] = 1; table[c + 5] = 0x80;          // mode, r

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(1, nav.mixEnter.key[13, 4].mode);
			Assert.Equal(0x80, nav.mixEnter.key[13, 4].r);
			Assert.NotNull(nav.mixEnter.key[0, 0].custom);
		}

		[Fact]
		public void BacklightTableSetsTheModeAndTheEqGains()
		{
			var (nav, _) = OpenPage();
			var mb = new byte[InitReply.Size<MixButtom>()];
			mb[0] = (byte)MB_MODE_CMD.EQ;
			mb[9] = 0xFE;                                   // eq.main_gain -2
			mb[15] = 5;                                     // eq.spec_gain6

			Send(nav, INIT_CMD.MB_INIT, mb);

			Assert.Equal((int)MB_MODE_CMD.EQ, nav.MB_Mode);
			Assert.Equal(-2, nav.mixButtom.eq.main_gain);
			Assert.Equal(5, nav.mixButtom.eq.spec_gain6);
			Assert.Equal(5, nav.fastConnList[0].spec_gain[5]);
			Assert.Equal(-2, nav.fastConnList[0].main_gain);
		}

		[Fact]
		public void APacketPastTheTableIsDropped()
		{
			var buf = new byte[24];
			Assert.False(InitReply.Collect(buf, Reply(INIT_CMD.MB_INIT, 3, 3, new byte[12] { 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 }, 0)));
			Assert.True(InitReply.Collect(buf, Reply(INIT_CMD.MB_INIT, 2, 2, new byte[] { 9 }, 0)));
			Assert.Equal(9, buf[12]);
			Assert.Equal(0, buf[13]);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 90;
			nav.MixCircleActived = true;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal(8, row[(int)DEV_INDEX.PACK_HEAD]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(8, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
			Assert.Equal(0x12, row[(int)DEV_INDEX.ME_SPREAD_SPEED]);
			Assert.Equal(0x03, row[(int)DEV_INDEX.ME_SPREAD_SPEED + 1]);
		}

		[Fact]
		public void LeavingThePageSendsSaveAndLeave()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void FastConnectReplyHandsTheEqSettingsToTheConnection()
		{
			var (nav, _) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_DEV_MODE] = 0x10;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 1;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_COUNT] = 6;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 0xFF;

			nav.HidRcvProc("gd64s", ref d);

			FastConn fc = nav.fastConnList[0];
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(1, fc.mb_mode);
			Assert.Equal(6, fc.spec_count);
			Assert.Equal(-1, fc.spec_gain[5]);
		}

		[Fact]
		public void GradientPageRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var page = new MB_GradientViewModel();
			page.GradientSpeed = 500;
			nav.MB_Mode = (int)MB_MODE_CMD.GRADIENT;

			page.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 4, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
			Assert.Equal(4, nav.fastConnList[0].mb_mode);
		}

		// Loading the gradient page runs OPEN, as its Normally and Stream pages do.
		[Fact]
		public void GradientPageOpensOnLoad()
		{
			var page = new MB_GradientViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
			// Let the page thread's one pass finish here, so it writes no row into a later test's device.
			SpinWait.SpinUntil(() => page.oldTaskID == page.newTaskID, 1000);
			Thread.Sleep(50);
		}
	}
}
