using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.IFDNL68;
using Xunit;

namespace RenraDex.Tests
{
	public class IFDNL68Tests
	{
		// An IFDNL68 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("ifdnl68") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// The reply packets of one init stage: report id, 08 00 <stage>, count, number, length, 12 bytes.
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
				nav.HidRcvProc("ifdnl68", ref d);
			}
		}

		static byte[] LastRow(byte[,] ring, int writeAddr, int len)
		{
			int row = (writeAddr + ring.GetLength(0) - 1) % ring.GetLength(0);
			var r = new byte[len];
			for (int i = 0; i < len; i++) r[i] = ring[row, i];
			return r;
		}

		static int Off<T>(string field) => (int)Marshal.OffsetOf(typeof(T), field);

		[Fact]
		public void VirtualKeysLandOnTheSixtyEightKeyGridOneRowBelowTheAppRow()
		{
			byte r = KeyList.VK_TO_INDEX[0x41, 0], c = KeyList.VK_TO_INDEX[0x41, 1];
			Assert.True(KeyList.IsPhyKey(r, c));
			Assert.Equal("A", ME_list.keyStr[r - 1, c]);
			r = KeyList.VK_TO_INDEX[0x0D, 0]; c = KeyList.VK_TO_INDEX[0x0D, 1];
			KeyList.EnterDetected(0x10D, ref r, ref c);
			Assert.False(KeyList.IsPhyKey(r, c));
		}

		[Fact]
		public void DeviceConfigOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[3] = 2; cfg[6] = 0x14; cfg[8] = 0x34; cfg[9] = 0x12;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.Equal(2, nav.LightMode);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheLastKeyOfTheFiveByFifteenGrid()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			int prog = Off<KeyStruct>("prog"), mod = Off<KeyStruct>("mod");
			var table = new byte[8 + 5 * 15 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (4 * 15 + 14) * keySize;            // row 4, col 14 (right arrow)
			table[k] = 1;                                   // Prog
			table[k + prog + Off<ProgKeyStruct>("step")] = 2;
			int m = 8 + (1 * 15 + 5) * keySize;             // row 1, col 5
			table[m + mod + Off<ModeKeyStruct>("keyCol")] = 9;

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 1, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[4, 14].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 0, 1 }, p.type);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableFillsItsFifteenColumns()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 15 * 5 * size];
			table[6] = 4; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (14 * 5 + 4) * size;               // last cell
			table[c + Off<ME_KeyStruct>("mode")] = 1;
			table[c + Off<ME_KeyStruct>("r")] = 0x80;

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(0x80, nav.mixEnter.key[14, 4].r);
		}

		[Fact]
		public void TopLightTableFillsTheLastLightAndAsksForTheMixEnterCrc()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<MT_Led>();
			var table = new byte[15 * 5 * size];
			table[(14 * 5 + 4) * size + Off<MT_Led>("mode")] = 3;

			Send(nav, INIT_CMD.MT_INIT, table);

			Assert.Equal(3, nav.mixTop.led[14, 4].mode);
			Assert.Equal((byte)INIT_CMD.ME_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheLightModeAndSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 90;
			nav.LightMode = 3;
			nav.MixCircleActived = true;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(3, row[(int)DEV_INDEX.LIGHT_MODE]);
			Assert.Equal(8, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
			Assert.Equal(new byte[] { 0x12, 0x03 }, new[] { row[(int)DEV_INDEX.ME_SPREAD_SPEED], row[(int)DEV_INDEX.ME_SPREAD_SPEED + 1] });
		}

		[Fact]
		public void LeavingThePageSendsSaveAndLeave()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void GradientPageRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			nav.mixButtom.mode = 4;
			var page = new MB_GradientViewModel();
			page.GradientSpeed = 500;

			page.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 4, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
		}

		// Loading the circle breath page runs OPEN.
		[Fact]
		public void CircleBreathPageOpensOnLoad()
		{
			var page = new MC_BreathViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}
	}
}
