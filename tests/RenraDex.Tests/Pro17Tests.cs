using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.Pro17;
using Xunit;

namespace RenraDex.Tests
{
	public class Pro17Tests
	{
		// A Pro17 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("pro17") { hidDev = dev });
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
				nav.HidRcvProc("pro17", ref d);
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
			cfg[1] = 2; cfg[2] = 200; cfg[6] = 0x14; cfg[8] = 0x34; cfg[9] = 0x12; cfg[13] = 9;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(2, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(9, nav.devCfg.mtGradientSpeed);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void ThirdKeyMemoryAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<KeyStruct>();
			var table = new byte[8 + 5 * 4 * size];
			table[4] = 2;                                   // allStep
			int k = 8 + (1 * 4 + 2) * size;                 // row 1, col 2 (9)
			table[k] = 1;                                   // Prog
			table[k + 14] = 2;                              // prog.step
			int m = 8 + (4 * 4 + 3) * size;                 // row 4, col 3 (Enter)
			table[m + 3] = 3; table[m + 4] = 1;             // mod: to row 3, col 1
			table[m + 20] = 2; table[m + 21] = 0x08;        // media index, data

			Send(nav, INIT_CMD.KEY_M3_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M3_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M3_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 2, 2, 1, 1, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM3.key[1, 2].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 2, 2 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, nav.fullKeyProgM3.key[4, 3].mod.keyCol);
			Assert.Equal(0x08, nav.fullKeyProgM3.key[4, 3].media.data);
			Assert.Equal((byte)INIT_CMD.KEY_M4_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void LastKeyMemoryWithoutStepsGoesOnToTheBacklight()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.KEY_M4_INIT, new byte[8 + 5 * 4 * InitReply.Size<KeyStruct>()]);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterAndMixTopTablesAreIndexedColumnThenRow()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var me = new byte[12 + 4 * 5 * size];
			me[6] = 4;                                      // entire mode
			int c = 12 + (3 * 5 + 4) * size;                // col 3, row 4
			me[c + 1] = 2; me[c + 5] = 0x80;                // mode, r
			Send(nav, INIT_CMD.ME_INIT, me);

			var mt = new byte[4 * 5 * InitReply.Size<MT_Led>()];
			int t = (2 * 5 + 1) * InitReply.Size<MT_Led>();  // col 2, row 1
			mt[t] = 1; mt[t + 2] = 0x40;                    // actived, normally.r
			Send(nav, INIT_CMD.MT_INIT, mt);

			Assert.Equal(4, nav.mixEnter.entireMode);
			Assert.Equal(2, nav.mixEnter.key[3, 4].mode);
			Assert.Equal(0x80, nav.mixEnter.key[3, 4].r);
			Assert.Equal(1, nav.mixTop.led[2, 1].actived);
			Assert.Equal(0x40, nav.mixTop.led[2, 1].normally.r);
		}

		[Fact]
		public void BacklightTableHandsItsEqGainsToTheConnection()
		{
			var (nav, _) = OpenPage();
			var mb = new byte[InitReply.Size<MixButtom>()];
			mb[0] = 1;                                      // EQ
			mb[9] = 0xFE;                                   // eq.main_gain -2
			mb[15] = 5;                                     // eq.spec_gain6

			Send(nav, INIT_CMD.MB_INIT, mb);

			Assert.Equal(1, nav.MB_Mode);
			Assert.Equal(5, nav.fastConnList[0].spec_gain[5]);
			Assert.Equal(-2, nav.fastConnList[0].main_gain);
		}

		[Fact]
		public void InitEndPicksTheKeyMemoryInUseAndLeavesInit()
		{
			var (nav, dev) = OpenPage();
			nav.fullKeyProgM2 = new FullKeyProg();
			nav.devCfg.keyMemNum = 1;
			dev.ConnMode = USBLib.UsbDevice.Mode.INIT;

			Send(nav, INIT_CMD.INIT_END, new byte[1]);

			Assert.Same(nav.fullKeyProgM2, nav.fullKeyProg);
			Assert.Equal(USBLib.UsbDevice.Mode.NORMAL, dev.ConnMode);
		}

		[Fact]
		public void PacketsPastTheBufferAreDropped()
		{
			var buf = new byte[24];
			var d = new byte[21];
			d[4] = 3; d[6] = 3; d[8] = 12;
			Assert.False(InitReply.Collect(buf, d));
			d[4] = 2; d[6] = 2; d[8] = 1; d[9] = 9;
			Assert.True(InitReply.Collect(buf, d));
			Assert.Equal(9, buf[12]);
			Assert.Equal(0, buf[13]);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.Bright = 90;
			nav.MixCircleActived = true;
			nav.IsHighLight = false;
			nav.devCfg.meSpreadSpeed = 0x0312;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 16);
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DEV }, new[] { row[0], row[1] });
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(3, row[(int)DEV_INDEX.BRIGHT_SCALE]);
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
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 0xFF;

			FastConnectReply.Send(() => nav.HidRcvProc("pro17", ref d));

			FastConn fc = nav.fastConnList[0];
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(1, fc.mb_mode);
			Assert.Equal(-1, fc.spec_gain[5]);
		}

		[Fact]
		public void ReplyOfAnotherDeviceLeavesThePageAlone()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = 8; d[3] = (byte)INIT_CMD.INIT_START;
			nav.HidRcvProc("other", ref d);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void BatteryReplyReachesAbout()
		{
			var (nav, _) = OpenPage();
			var d = new byte[21];
			d[1] = 8; d[2] = (byte)MASTER_CMD.BAT; d[3] = 77;
			nav.HidRcvProc("pro17", ref d);
			Assert.Equal("77", AboutViewModel.Instance.Bat_Level);
		}

		[Fact]
		public void RollPageRowCarriesModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			var page = new MB_RollViewModel();
			page.RollSpeed = 300;
			nav.mixButtom.mode = 7;

			page.PageThread_Proc();

			Assert.Equal(new byte[] { 8, 5, 7, 44, 1 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 5));
		}

		[Fact]
		public void NumpadKeysMapToThePhysicalFiveByFourTable()
		{
			byte row = KeyList.VK_TO_INDEX[0x67, 0], col = KeyList.VK_TO_INDEX[0x67, 1]; // numpad 7
			Assert.True(KeyList.IsPhyKey(row, col));
			KeyList.AppToPhyIndex(ref row, ref col);
			Assert.Equal(new byte[] { 1, 0 }, new[] { row, col });
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0x41, 0], KeyList.VK_TO_INDEX[0x41, 1])); // A
		}

		// Switching circle sync on closes the open effect page (SUB_CLOSE) and gives navigation back.
		[Fact]
		public void CircleSyncClosesTheOpenEffectPage()
		{
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			var circle = MixCircleViewModel.Instance;
			circle.PageCmd.Execute("MC_BREATH");
			MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
			nav.MC_Sync = true;
			Assert.True(circle.IsNaviEnabled);
			Assert.False(MC_BreathViewModel.Instance.IsEnabled);
		}

		// A device the list does not hold goes away: the selected keyboard stays the one driven.
		[Fact]
		public void LosingADeviceNotInTheListKeepsTheSelection()
		{
			var (nav, dev) = OpenPage();
			nav.fastConnList.Add(new FastConn("pro17-2") { hidDev = dev });
			nav.conn_index = 1;
			var other = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));

			nav.Hid_Disconnected(other, EventArgs.Empty);

			Assert.Equal(1, nav.conn_index);
			Assert.Equal(2, nav.fastConnList.Count);
		}

		// Leaving the backlight page with an effect page open closes that effect, so it stops queuing reports.
		[Fact]
		public void LeavingTheBacklightPageClosesTheOpenEffect()
		{
			OpenPage();
			var roll = MB_RollViewModel.Instance = new MB_RollViewModel();
			roll.mre = new ManualResetEvent(true);
			roll.IsEnabled = true;
			var mb = MixButtomViewModel.Instance = new MixButtomViewModel();
			mb.PageCmd.Execute("MB_ROLL");

			mb.UnloadedCmd.Execute(null);

			Assert.False(roll.IsEnabled);
			Assert.False(roll.mre.WaitOne(0));
			Assert.True(mb.IsNaviEnabled);
		}
	}
}
