using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.Pro84;
using Xunit;

namespace RenraDex.Tests
{
	public class Pro84Tests
	{
		// A Pro84 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("pro84") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet: report id, 08 00 <stage>, count, number, length, 12 bytes.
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
				nav.HidRcvProc("pro84", ref d);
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
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[6] = 0x10; cfg[8] = 0x34; cfg[9] = 0x12; cfg[13] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Brightness);
			Assert.True(nav.MixEnterEntire);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.mtGradientSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKeyOnTheFifteenColumnGrid()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			int prog = Off<KeyStruct>("prog"), mod = Off<KeyStruct>("mod"), media = Off<KeyStruct>("media");
			var table = new byte[8 + 6 * 15 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (1 * 15 + 3) * keySize;             // row 1, col 3 (E)
			table[k] = 1;                                   // Prog
			table[k + prog] = 2;                            // prog.step
			table[k + prog + 2] = 1;                        // prog.isRoll
			int m = 8 + (4 * 15 + 14) * keySize;            // last key: row 4, col 14
			table[m + mod + 1] = 2; table[m + mod + 2] = 9; // mod to row 2, col 9
			table[m + media] = 0x2A;                        // media index

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 1, 1, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[1, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 3 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[4, 14].mod.keyCol);
			Assert.Equal(0x2A, nav.fullKeyProgM1.key[4, 14].media.index);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableKeepsItsHeaderApartFromTheCells()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 15 * 6 * size];
			table[6] = 4; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (14 * 6 + 5) * size;               // last cell
			table[c + Off<ME_KeyStruct>("mode")] = 1;
			table[c + Off<ME_KeyStruct>("r")] = 0x80;

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(1, nav.mixEnter.key[14, 5].mode);
			Assert.Equal(0x80, nav.mixEnter.key[14, 5].r);
		}

		[Fact]
		public void LightStripTableEndsTheInitWithoutAnIndicatorStage()
		{
			var (nav, dev) = OpenPage();
			var mc = new byte[InitReply.Size<MixCircle>()];
			mc[0] = 3;

			Send(nav, INIT_CMD.MC_INIT, mc);

			Assert.Equal(3, nav.MC_Mode);
			Assert.Equal((byte)INIT_CMD.INIT_END, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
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
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.Brightness = 90;
			nav.MixEnterEntire = true;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal(8, row[(int)DEV_INDEX.PACK_HEAD]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(0x10, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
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
		public void KeyTablePutsVirtualKeysOnTheGridAndKeepsOthersOff()
		{
			Assert.Equal(new byte[] { 1, 3 }, new[] { KeyList.VK_TO_INDEX[0x45, 0], KeyList.VK_TO_INDEX[0x45, 1] });
			Assert.Equal("E", KeyList.keyStr[1, 3]);
			Assert.Equal(0xff, KeyList.VK_TO_INDEX[0x70, 0]);     // F1: no key on this board
			Assert.False(KeyList.IsPhyKey(0xff, 0xff));
			Assert.False(KeyList.IsPhyKey(0, 15));
			byte row = KeyList.VK_TO_INDEX[13, 0], col = KeyList.VK_TO_INDEX[13, 1];
			KeyList.EnterDetected(0x010d, ref row, ref col);
			Assert.Equal(new byte[] { 2, 12 }, new[] { row, col });
		}

		[Fact]
		public void GradientPageRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var page = new MB_GradientViewModel();
			page.GradientSpeed = 500;
			nav.MB_Mode = 4;

			page.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 4, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
			Assert.Equal(4, nav.fastConnList[0].mb_mode);
		}

		[Fact]
		public void KeyMemoryWithNoCacheIsReadFromTheDevice()
		{
			var (nav, dev) = OpenPage();
			var d = Reply(INIT_CMD.KEY_M1_CRC_INIT, 1, 1, new byte[] { 1, 2, 3, 4 }, 0);
			nav.HidRcvProc("pro84", ref d);
			Assert.Equal((byte)INIT_CMD.KEY_M1_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		// Loading the circle breath page runs OPEN.
		[Fact]
		public void CircleBreathPageOpensOnLoad()
		{
			var page = new MC_BreathViewModel();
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
