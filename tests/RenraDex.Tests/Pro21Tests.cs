using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.Pro21;
using Xunit;

namespace RenraDex.Tests
{
	public class Pro21Tests
	{
		// A Pro21 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("pro21") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// The device's init reply, 12 bytes a packet: report id, 08 00 <stage>, count, number, length, data.
		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = new byte[21];
				d[1] = 8;
				d[3] = (byte)stage;
				d[4] = (byte)all;
				d[6] = (byte)n;
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("pro21", ref d);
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
		public void KeyTableTakesAKeypadKeyToItsPhysicalCellAndBack()
		{
			byte row = KeyList.VK_TO_INDEX[0x65, 0], col = KeyList.VK_TO_INDEX[0x65, 1];   // keypad 5
			Assert.True(KeyList.IsPhyKey(row, col));
			KeyList.AppToPhyIndex(ref row, ref col);
			Assert.Equal((3, 1), (row, col));
			KeyList.PhyToAppIndex(ref row, ref col);
			Assert.Equal((3, 18), (row, col));

			byte br = 1, bc = 13;                                                           // backspace sits on the keypad's top row
			KeyList.AppToPhyIndex(ref br, ref bc);
			Assert.Equal((0, 3), (br, bc));
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0x41, 0], KeyList.VK_TO_INDEX[0x41, 1]));
		}

		[Fact]
		public void OnlyTheExtendedEnterIsThePadEnter()
		{
			byte r = 3, c = 13;
			KeyList.EnterDetected(0x30D, ref r, ref c);
			Assert.Equal((3, 13), (r, c));
			KeyList.EnterDetected(0x10D, ref r, ref c);
			Assert.Equal((5, 20), (r, c));
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 2; cfg[2] = 180; cfg[6] = 0x14; cfg[7] = 30; cfg[8] = 0x34; cfg[9] = 0x12; cfg[13] = 9;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(2, nav.devCfg.keyMemNum);
			Assert.Equal(180, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(30, nav.KeyDelay);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(9, nav.devCfg.mtGradientSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKeypadKey()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<KeyStruct>();
			var table = new byte[8 + 6 * 4 * size];
			table[4] = 2;                                   // allStep
			int k = 8 + (3 * 4 + 1) * size;                 // row 3, col 1 (keypad 5)
			table[k] = 1;                                   // Prog
			table[k + 14] = 2;                              // prog.step
			int m = 8 + (5 * 4 + 3) * size;                 // row 5, col 3 (pad enter)
			table[m + 3] = 4; table[m + 4] = 9;             // mod: to row 4, col 9
			table[m + 20] = 0x2A;                           // media index

			Send(nav, INIT_CMD.KEY_M3_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M3_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M3_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 18, 18, 3, 3, 0, 0, 0, 1 });

			ProgKey p = nav.fullKeyProgM3.key[3, 1].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 18, 18 }, p.keyCol);
			Assert.Equal(new byte[] { 0, 1 }, p.status);
			Assert.Equal(9, nav.fullKeyProgM3.key[5, 3].mod.keyCol);
			Assert.Equal(0x2A, nav.fullKeyProgM3.key[5, 3].media.index);
			Assert.Equal((byte)INIT_CMD.KEY_M4_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void LastKeyMemoryWithoutStepsGoesOnToTheBacklight()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.KEY_M4_INIT, new byte[8 + 6 * 4 * InitReply.Size<KeyStruct>()]);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableKeepsItsHeaderApartFromTheCells()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 4 * 6 * size];
			table[6] = 4; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (3 * 6 + 5) * size;                // col 3, row 5
			table[c + 1] = 2; table[c + 5] = 0x80;          // mode, r

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(2, nav.mixEnter.key[3, 5].mode);
			Assert.Equal(0x80, nav.mixEnter.key[3, 5].r);
			Assert.Equal((byte)INIT_CMD.MC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void BacklightTableSetsTheModeAndHandsTheEqGainsToTheConnection()
		{
			var (nav, _) = OpenPage();
			var mb = new byte[InitReply.Size<MixButtom>()];
			mb[0] = (byte)MB_MODE_CMD.EQ;
			mb[9] = 0xFE;                                   // eq.main_gain -2
			mb[15] = 5;                                     // eq.spec_gain6

			Send(nav, INIT_CMD.MB_INIT, mb);

			Assert.Equal((int)MB_MODE_CMD.EQ, nav.MB_Mode);
			Assert.Equal(5, nav.fastConnList[0].spec_gain[5]);
			Assert.Equal(-2, nav.fastConnList[0].main_gain);
			Assert.Equal(1, nav.fastConnList[0].mb_mode);
		}

		[Fact]
		public void APacketPastTheTableIsDropped()
		{
			var buf = new byte[24];
			var d = new byte[21];
			d[4] = 3; d[6] = 3; d[8] = 12;
			Assert.False(InitReply.Collect(buf, d));
			Assert.Equal(new byte[24], buf);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 90;
			nav.MixCircleActived = true;
			nav.KeyDelay = 12;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DEV }, new[] { row[0], row[1] });
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(8, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
			Assert.Equal(12, row[(int)DEV_INDEX.KEY_DELAY]);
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
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 0xFF;

			FastConnectReply.Send(() => nav.HidRcvProc("pro21", ref d));

			FastConn fc = nav.fastConnList[0];
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(1, fc.mb_mode);
			Assert.Equal(-1, fc.spec_gain[5]);
			Assert.Equal(USBLib.UsbDevice.Mode.FAST_CONN, fc.hidDev.ConnMode);
		}

		[Fact]
		public void BatteryReplyShowsItsLevelOnAbout()
		{
			var (nav, _) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.MASTER_PROC;
			d[2] = (byte)MASTER_CMD.BAT;
			d[1 + (int)BAT_CMD_INDEX.BAT_LEVEL] = 87;

			nav.HidRcvProc("pro21", ref d);

			Assert.Equal("87", AboutViewModel.Instance.Bat_Level);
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

		// The remap page's mouse commands: the buttons and the sideways moves each set their own field.
		[Fact]
		public void MouseButtonsAndSidewaysMovesAreTwoActions()
		{
			var page = new ModModeViewModel();
			var field = typeof(ModModeViewModel).GetField("tmp_key", BindingFlags.NonPublic | BindingFlags.Instance);
			field.SetValue(page, new ModKey());

			page.ModMouseCmd.Execute("Mouse_Left");
			var key = (ModKey)field.GetValue(page);
			Assert.Equal((1, 0), (key.mouseButton, key.mouseX));

			page.ModMouseCmd.Execute("Mouse_Move_Left");
			Assert.Equal((0, 0xFFF8), (key.mouseButton, key.mouseX));
			page.ModMouseCmd.Execute("Mouse_Move_Right");
			Assert.Equal((0, 8), (key.mouseButton, key.mouseX));
		}

		// Loading the steady-light page runs OPEN.
		[Fact]
		public void NormallyPageOpensOnLoad()
		{
			var page = new MB_NormallyViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}
	}
}
