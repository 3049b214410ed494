using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.Pro96;
using Xunit;

namespace RenraDex.Tests
{
	public class Pro96Tests
	{
		// A Pro96 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("pro96") { hidDev = dev });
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
				nav.HidRcvProc("pro96", ref d);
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
		public void EveryMappedKeyHasACaptionAndTheKeypadEnterItsOwnSlot()
		{
			for (int vk = 0; vk < KeyList.VK_TO_INDEX.GetLength(0); vk++)
			{
				byte row = KeyList.VK_TO_INDEX[vk, 0], col = KeyList.VK_TO_INDEX[vk, 1];
				if (KeyList.IsPhyKey(row, col))
					Assert.NotEqual("", KeyList.keyStr[row, col]);
			}
			byte r = KeyList.VK_TO_INDEX[0x41, 0], c = KeyList.VK_TO_INDEX[0x41, 1];
			Assert.Equal("A", KeyList.keyStr[r, c]);
			r = KeyList.VK_TO_INDEX[0x0D, 0]; c = KeyList.VK_TO_INDEX[0x0D, 1];
			KeyList.EnterDetected(0x10D, ref r, ref c);
			Assert.Equal("NumEnter", KeyList.keyStr[r, c]);
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0x10, 0], KeyList.VK_TO_INDEX[0x10, 1]));
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[6] = 0x14; cfg[8] = 0x34; cfg[9] = 0x12; cfg[14] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.multiPlexConfig2);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKeyInTheEighteenthColumn()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			int prog = Off<KeyStruct>("prog"), mod = Off<KeyStruct>("mod"), media = Off<KeyStruct>("media");
			var table = new byte[8 + 6 * 18 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (4 * 18 + 17) * keySize;            // row 4, col 17 (keypad Enter)
			table[k] = 1;                                   // Prog
			table[k + prog + Off<ProgKeyStruct>("step")] = 2;
			table[k + prog + Off<ProgKeyStruct>("isRoll")] = 1;
			int m = 8 + (1 * 18 + 5) * keySize;             // row 1, col 5
			table[m + mod + Off<ModeKeyStruct>("keyCol")] = 9;
			table[m + media + Off<MediaKeyStruct>("index")] = 0x2A;

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[4, 17].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 3 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal(0x2A, nav.fullKeyProgM1.key[1, 5].media.index);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableFillsAllEighteenColumns()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 18 * 6 * size];
			table[6] = 4; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (17 * 6 + 5) * size;               // last cell
			table[c + Off<ME_KeyStruct>("mode")] = 1;
			table[c + Off<ME_KeyStruct>("r")] = 0x80;

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(1, nav.mixEnter.key[17, 5].mode);
			Assert.Equal(0x80, nav.mixEnter.key[17, 5].r);
		}

		[Fact]
		public void BacklightTableSetsTheModeAndTheEqGains()
		{
			var (nav, _) = OpenPage();
			var mb = new byte[InitReply.Size<MixButtom>()];
			int eq = Off<MixButtom>("eq");
			mb[0] = (byte)MB_MODE_CMD.EQ;
			mb[eq + Off<MB_Eq>("main_gain")] = 0xFE;
			mb[eq + Off<MB_Eq>("spec_gain6")] = 5;

			Send(nav, INIT_CMD.MB_INIT, mb);

			Assert.Equal((int)MB_MODE_CMD.EQ, nav.MB_Mode);
			Assert.Equal(5, nav.fastConnList[0].spec_gain[5]);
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
			nav.MixCircleActived = true;
			nav.devCfg.meSpreadSpeed = 0x0312;
			nav.devCfg.multiPlexConfig2 = 3;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 18);
			Assert.Equal(8, row[(int)DEV_INDEX.PACK_HEAD]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(8, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
			Assert.Equal(0x12, row[(int)DEV_INDEX.ME_SPREAD_SPEED]);
			Assert.Equal(0x03, row[(int)DEV_INDEX.ME_SPREAD_SPEED + 1]);
			Assert.Equal(3, row[(int)DEV_INDEX.MULTIPLEX_CONFIG2]);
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

			Assert.Equal(new byte[] { 8, 5, 4, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
			Assert.Equal(4, nav.fastConnList[0].mb_mode);
		}

		// Loading the steady-light page runs OPEN.
		[Fact]
		public void NormallyPageOpensOnLoad()
		{
			var page = new MB_NormallyViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// A disconnect from a device that is not in the list leaves the open device's index alone.
		[Fact]
		public void DisconnectOfAnUnlistedDeviceKeepsTheOpenDevice()
		{
			var (nav, _) = OpenPage();
			nav.fastConnList.Add(new FastConn("second"));
			nav.conn_index = 1;
			nav.Hid_Disconnected(FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice)), EventArgs.Empty);
			Assert.Equal(1, nav.conn_index);
			Assert.Equal(2, nav.fastConnList.Count);
		}
	}
}
