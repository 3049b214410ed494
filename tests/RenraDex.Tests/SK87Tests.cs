using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.SK87;
using Xunit;

namespace RenraDex.Tests
{
	public class SK87Tests
	{
		// An SK87 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("sk87") { hidDev = dev });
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
				nav.HidRcvProc("sk87", ref d);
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
			cfg[1] = 1; cfg[2] = 200; cfg[6] = 0x15; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.g24_channel);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			var table = new byte[8 + 6 * 17 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (2 * 17 + 3) * keySize;             // row 2, col 3 (E)
			table[k] = 1;                                   // Prog
			table[k + 14] = 2;                              // prog.step
			table[k + 16] = 1;                              // prog.isRoll
			int m = 8 + (1 * 17 + 5) * keySize;             // row 1, col 5
			table[m + 2] = 0;                               // mod: key
			table[m + 3] = 4; table[m + 4] = 9;             // to row 4, col 9
			table[m + 20] = 0x2A;                           // media index

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(2u, nav.fullKeyProgM1.allStep);
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 3 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal(0x2A, nav.fullKeyProgM1.key[1, 5].media.index);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableKeepsItsHeaderApartFromTheCells()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 17 * 6 * size];
			table[6] = 4; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (16 * 6 + 5) * size;               // last cell
			table[c + 1] = 1; table[c + 5] = 0x80;          // mode, r

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(1, nav.mixEnter.key[16, 5].mode);
			Assert.Equal(0x80, nav.mixEnter.key[16, 5].r);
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
			nav.devCfg.g24_channel = 3;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 18);
			Assert.Equal(8, row[(int)DEV_INDEX.PACK_HEAD]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(8, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
			Assert.Equal(0x12, row[(int)DEV_INDEX.ME_SPREAD_SPEED]);
			Assert.Equal(0x03, row[(int)DEV_INDEX.ME_SPREAD_SPEED + 1]);
			Assert.Equal(3, row[(int)DEV_INDEX.G24_CHANNEL]);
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

			nav.HidRcvProc("sk87", ref d);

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

		// The backlight page's SUB_CLOSE sends the open effect page its CLOSE, which disables it.
		[Fact]
		public void BacklightSubCloseClosesTheOpenEffectPage()
		{
			var host = MixButtomViewModel.Instance;
			host.PageCmd.Execute("MB_BREATH");
			MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
			host.PageCmd.Execute("SUB_CLOSE");
			Assert.False(MB_BreathViewModel.Instance.IsEnabled);
		}

		// Leaving the backlight page while an effect page is open unlocks the navigation again.
		[Fact]
		public void LeavingTheBacklightPageWithAnEffectOpenUnlocksNavigation()
		{
			var host = MixButtomViewModel.Instance;
			host.PageCmd.Execute("MB_BREATH");
			host.UnloadedCmd.Execute(null);
			Assert.True(host.IsNaviEnabled);
		}

		// A copied macro keeps its press and release counts.
		[Fact]
		public void MacroCloneKeepsItsPressAndReleaseCounts()
		{
			var c = new ME_Custom(4) { step = 2, downCnt = 2, upCnt = 1 };
			var copy = c.Clone();
			Assert.Equal(2, copy.downCnt);
			Assert.Equal(1, copy.upCnt);
		}

		// A song whose duration is eight characters or shorter keeps it whole.
		[Fact]
		public void ShortSongDurationIsKept()
		{
			Assert.Equal("03:25", new Song("t", "a", "b", "03:25", "f.mp3").Duration);
		}
	}
}
