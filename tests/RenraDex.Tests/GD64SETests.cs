using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.GD64SE;
using Xunit;

namespace RenraDex.Tests
{
	public class GD64SETests
	{
		// A GD64SE on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("gd64se") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet as the device sends it: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static byte[] Reply(INIT_CMD stage, int all, int cur, byte[] payload, int from)
		{
			var data = new byte[21];
			data[1] = 8;
			data[3] = (byte)stage;
			data[4] = (byte)all; data[5] = (byte)(all >> 8);
			data[6] = (byte)cur; data[7] = (byte)(cur >> 8);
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
				nav.HidRcvProc("gd64se", ref d);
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
		public void VirtualKeysLandOnThePhysicalMatrix()
		{
			Assert.Equal(new byte[] { 1, 13 }, new[] { KeyList.VK_TO_INDEX[8, 0], KeyList.VK_TO_INDEX[8, 1] });
			Assert.Equal(new byte[] { 3, 1 }, new[] { KeyList.VK_TO_INDEX[65, 0], KeyList.VK_TO_INDEX[65, 1] });
			Assert.True(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[65, 0], KeyList.VK_TO_INDEX[65, 1]));
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0x13, 0], KeyList.VK_TO_INDEX[0x13, 1]));
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0, 0], KeyList.VK_TO_INDEX[0, 1]));
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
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
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKeyInTheLastColumn()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			int prog = Off<KeyStruct>("prog"), mod = Off<KeyStruct>("mod");
			var table = new byte[8 + 5 * 14 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (4 * 14 + 13) * keySize;            // row 4, col 13
			table[k] = 1;                                   // Prog
			table[k + prog + Off<ProgKeyStruct>("step")] = 2;
			int m = 8 + (1 * 14 + 5) * keySize;             // row 1, col 5
			table[m + mod + Off<ModeKeyStruct>("keyCol")] = 9;

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[4, 13].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterAndMixTopTablesFillTheLastCell()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 14 * 5 * size];
			table[6] = 4;                                   // entire mode
			int c = 12 + (13 * 5 + 4) * size;               // col 13, row 4
			table[c + Off<ME_KeyStruct>("r")] = 0x80;
			Send(nav, INIT_CMD.ME_INIT, table);
			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0x80, nav.mixEnter.key[13, 4].r);

			var mt = new byte[14 * 5 * InitReply.Size<MT_Led>()];
			mt[mt.Length - InitReply.Size<MT_Led>() + Off<MT_Led>("mode")] = 2;
			Send(nav, INIT_CMD.MT_INIT, mt);
			Assert.Equal(2, nav.mixTop.led[13, 4].mode);
		}

		[Fact]
		public void BacklightTableSetsTheModeAndTheEqGains()
		{
			var (nav, _) = OpenPage();
			var mb = new byte[InitReply.Size<MixButtom>()];
			int eq = Off<MixButtom>("eq");
			mb[0] = (byte)MB_MODE_CMD.EQ;
			mb[eq + Off<MB_Eq>("main_gain")] = 0xFE;

			Send(nav, INIT_CMD.MB_INIT, mb);

			Assert.Equal((int)MB_MODE_CMD.EQ, nav.MB_Mode);
			Assert.Equal(-2, nav.fastConnList[0].main_gain);
			Assert.Equal((byte)INIT_CMD.MT_INIT, LastRow(nav.fastConnList[0].hidDev.sendBuf.data, nav.fastConnList[0].hidDev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void CircleTableEndsTheInitChain()
		{
			var (nav, dev) = OpenPage();
			var mc = new byte[InitReply.Size<MixCircle>()];
			mc[0] = 3;

			Send(nav, INIT_CMD.MC_INIT, mc);

			Assert.Equal(3, nav.MC_Mode);
			Assert.Equal((byte)INIT_CMD.INIT_END, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 90;
			nav.LightMode = 3;
			nav.MixCircleActived = true;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal(8, row[(int)DEV_INDEX.PACK_HEAD]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(3, row[(int)DEV_INDEX.LIGHT_MODE]);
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
		public void GradientPageRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var page = new MB_GradientViewModel();
			page.GradientSpeed = 500;
			nav.MB_Mode = (int)MB_MODE_CMD.GRADIENT;

			page.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, (byte)MB_MODE_CMD.GRADIENT, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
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
	}
}
