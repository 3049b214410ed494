using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.Pro64;
using Xunit;

namespace RenraDex.Tests
{
	public class Pro64Tests
	{
		// A Pro64 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("pro64") { hidDev = dev });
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
				nav.HidRcvProc("pro64", ref d);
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

		// Loads an effect page as its Frame does and runs one pass of its worker (no thread started).
		static byte[] RowOnLoad(global::Helpers.ViewModelBase page, USBLib.UsbDevice dev, int len)
		{
			page.tPage = new Thread(() => { });
			page.mre = new ManualResetEvent(false);
			page.LoadedCmd.Execute(null);
			page.PageThread_Proc();
			return LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, len);
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[3] = 2; cfg[6] = 0x10; cfg[8] = 0x34; cfg[9] = 0x12;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Brightness);
			Assert.Equal(2, nav.LightMode);
			Assert.True(nav.MixEnterEntire);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKeyOnTheFourteenColumnGrid()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			int prog = Off<KeyStruct>("prog"), mod = Off<KeyStruct>("mod");
			var table = new byte[8 + 5 * 14 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (1 * 14 + 3) * keySize;             // row 1, col 3
			table[k] = 1;                                   // Prog
			table[k + prog] = 2;                            // prog.step
			int m = 8 + (4 * 14 + 13) * keySize;            // last key: row 4, col 13
			table[m + mod + 2] = 9;                         // mod to col 9

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 1, 1, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[1, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(9, nav.fullKeyProgM1.key[4, 13].mod.keyCol);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableFillsItsLastCellOnTheFiveRowGrid()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 14 * 5 * size];
			table[6] = 4;                                   // entire mode
			int c = 12 + (13 * 5 + 4) * size;               // last cell
			table[c + Off<ME_KeyStruct>("r")] = 0x80;

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0x80, nav.mixEnter.key[13, 4].r);
		}

		[Fact]
		public void DeviceConfigRowCarriesBrightnessAndTheLightDrive()
		{
			var (nav, dev) = OpenPage();
			nav.Brightness = 90;
			nav.LightMode = 3;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(3, row[(int)DEV_INDEX.LIGHT_MODE]);
		}

		[Fact]
		public void LeavingThePageSendsSaveAndLeave()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void KeyMemoryWithNoCacheIsReadFromTheDevice()
		{
			var (nav, dev) = OpenPage();
			var d = Reply(INIT_CMD.KEY_M1_CRC_INIT, 1, 1, new byte[] { 1, 2, 3, 4 }, 0);
			nav.HidRcvProc("pro64", ref d);
			Assert.Equal((byte)INIT_CMD.KEY_M1_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		// Each backlight page selects its mode on load; its row carries that mode and its speed.
		[Fact]
		public void BacklightPagesQueueTheirModeAndSpeedOnLoad()
		{
			var (nav, dev) = OpenPage();
			Assert.Equal(new byte[] { 8, 5, 7, 0x2C, 1 }, RowOnLoad(new MB_RollViewModel { RollSpeed = 300 }, dev, 5));
			Assert.Equal(new byte[] { 8, 5, 8, 0x2C, 1 }, RowOnLoad(new MB_RippleViewModel { RippleSpeed = 300 }, dev, 5));
			Assert.Equal(new byte[] { 8, 5, 5, 0x2C, 1 }, RowOnLoad(new MB_StreamViewModel { StreamSpeed = 300 }, dev, 5));
			Assert.Equal(new byte[] { 8, 5, 9, 0x2C, 1 }, RowOnLoad(new MB_WindViewModel { WindSpeed = 300 }, dev, 5));
			Assert.Equal(new byte[] { 8, 5, 4, 0x2C, 1 }, RowOnLoad(new MB_GradientViewModel { GradientSpeed = 300 }, dev, 5));
			Assert.Equal(new byte[] { 8, 5, 6, 0x2C, 1, 20, 0 }, RowOnLoad(new MB_StarViewModel { StarSpeed = 300, StarCnt = 20 }, dev, 7));
			Assert.Equal(6, nav.fastConnList[0].mb_mode);
		}

		// The EQ page's PageCmd names MessageBox (no WPF under Mono), so its OPEN's mode is set here.
		[Fact]
		public void EqPageRowCarriesItsSpeedsAndSignedGains()
		{
			var (nav, dev) = OpenPage();
			nav.fastConnList[0].spec_gain = new sbyte[6];   // as the fast-connect reply leaves it
			var eq = new MB_EqViewModel { EqMode = 2, EqButtomMode = 1, StreamSpeed = 12000, SpecSpeed = 1500, MainGain = -10, SpecGain1 = 3, SpecGain6 = -1 };
			nav.MB_Mode = 1;

			eq.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 1, 0xE0, 0x2E, 0xDC, 0x05, 2, 1, 0xF6, 3, 0, 0, 0, 0, 0xFF }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 16));
			Assert.Equal(new sbyte[] { 3, 0, 0, 0, 0, -1 }, nav.fastConnList[0].spec_gain);
		}

		// The light-circle pages put their mode in byte 3 and the speed after it.
		[Fact]
		public void CirclePagesQueueTheirModeAndSpeedOnLoad()
		{
			var (nav, dev) = OpenPage();
			Assert.Equal(new byte[] { 8, 11, 0, 1, 0x2C, 1 }, RowOnLoad(new MC_ApmGradientViewModel { StreamSpeed = 300 }, dev, 6));
			Assert.Equal(new byte[] { 8, 11, 0, 2, 0x2C, 1 }, RowOnLoad(new MC_ApmStreamViewModel { StreamSpeed = 300 }, dev, 6));
			Assert.Equal(new byte[] { 8, 11, 0, 4, 0x2C, 1 }, RowOnLoad(new MC_GradientViewModel { GradientSpeed = 300 }, dev, 6));
			Assert.Equal(new byte[] { 8, 11, 0, 5, 0x2C, 1 }, RowOnLoad(new MC_StreamViewModel { StreamSpeed = 300 }, dev, 6));
			Assert.Equal(new byte[] { 8, 11, 0, 6, 0x2C, 1 }, RowOnLoad(new MC_StarViewModel { StarSpeed = 300 }, dev, 6));
			Assert.Equal(6, nav.MC_Mode);
		}

		// Loading the breath page runs OPEN, which enables it.
		[Fact]
		public void BreathPageOpensOnLoad()
		{
			var page = new MB_BreathViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// A key code's label is the label at the row and column the code table gives: a digit, a letter of each row, slash.
		[Fact]
		public void KeyCodesGiveTheirOwnLabels()
		{
			foreach (var (code, label) in new[] { (49, "1"), (81, "Q"), (65, "A"), (90, "Z"), (191, "/") })
				Assert.Equal(label, KeyList.keyStr[KeyList.VK_TO_INDEX[code, 0], KeyList.VK_TO_INDEX[code, 1]]);
		}
	}
}
