using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.M75F;
using Xunit;

namespace RenraDex.Tests
{
	public class M75FTests
	{
		// An M75F on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("m75f") { hidDev = dev });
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
			data[5] = (byte)(all >> 8);
			data[6] = (byte)cur;
			data[7] = (byte)(cur >> 8);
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
				nav.HidRcvProc("m75f", ref d);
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
		public void KeyTablePlacesAVirtualKeyOnAPhysicalKeyAndTheNumpadEnterApart()
		{
			byte row = KeyList.VK_TO_INDEX[0x41, 0], col = KeyList.VK_TO_INDEX[0x41, 1];
			Assert.True(KeyList.IsPhyKey(row, col));
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0, 0], KeyList.VK_TO_INDEX[0, 1]));
			Assert.False(KeyList.IsPhyKey(0, 15));
			KeyList.EnterDetected(0x10d, ref row, ref col);
			Assert.Equal((4, 18), (row, col));
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLightConfig()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[15];
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 9; cfg[14] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(9, nav.devCfg.keyDelay);
			Assert.Equal(7, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LIGHT_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			var table = new byte[8 + 6 * 15 * keySize];
			table[4] = 2;                                   // allStep
			int key = 8 + (2 * 15 + 3) * keySize;           // row 2, column 3
			table[key] = 1;                                 // mode: macro
			table[key + 16] = 2;                            // prog.step
			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M1_SEQ_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));

			// intervals 300 and 5, types, columns, rows, buttons, states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 5, 0, 0, 0, 4, 4, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(new uint[] { 300, 5 }, p.interval);
			Assert.Equal(new byte[] { 4, 4 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.KEY_M2_CRC_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void BacklightTableSetsTheModeAndHandsTheEqToTheConnection()
		{
			var (nav, dev) = OpenPage();
			var mb = new byte[InitReply.Size<MixButtom>()];
			mb[0] = 3;                                      // mode
			mb[2 + 6] = 5;                                  // eq.spec_count
			mb[2 + 7] = 0xFE;                               // eq.main_gain -2
			Send(nav, INIT_CMD.MB_INIT, mb);

			Assert.Equal(3, nav.mixButtom.mode);
			Assert.Equal(3, nav.fastConnList[0].mb_mode);
			Assert.Equal(5, nav.fastConnList[0].spec_count);
			Assert.Equal(-2, nav.fastConnList[0].main_gain);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.MT_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void APacketPastTheTableIsDropped()
		{
			var buf = new byte[24];
			var d = Reply(INIT_CMD.DEV_INIT, 3, 3, new byte[12], 0);
			d[8] = 12;
			Assert.False(InitReply.Collect(buf, d));
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.keyMemNum = 1;
			nav.devCfg.bright = 150;
			nav.devCfg.wheelSync = 1;
			nav.devCfg.multiPlexConfig3 = 0x40;

			nav.PageThread_Proc();

			byte[] row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 17);
			Assert.Equal(8, row[0]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[1]);
			Assert.Equal(1, row[(int)DEV_INDEX.KEY_MEM_NUM]);
			Assert.Equal(150, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(1, row[(int)DEV_INDEX.MW_SYNC]);
			Assert.Equal(0x40, row[(int)DEV_INDEX.MULTIPLEX_CONFIG3]);
		}

		[Fact]
		public void RadioReplyFillsTheIdAndChannelTheAboutPageShowsAndAsksForTheDeviceConfig()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.G24_INIT, new byte[] { 0, 0, 0, 7, 0x78, 0x56, 0x34, 0x12 });
			Assert.Equal(7, nav.g24.channel);
			Assert.Equal(0x12345678u, nav.g24.addr);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.DEV_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void ComboKeyTableAndItsMacroStepsRebuildTheComboKeyThenAskForTheBacklight()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<CBKStructR6>();
			var table = new byte[8 + 32 * size];
			table[4] = 2;                                   // allStep
			table[7] = 2;                                   // key_cnt
			int key = 8 + size;                             // combo key 1
			table[key] = 1;                                 // is_actived
			table[key + 1] = 1;                             // mode: macro
			table[key + 4 + 5 * 4] = 0x10;                  // trigger, row 5
			table[key + 40] = 2;                            // prog.step
			Send(nav, INIT_CMD.CBK_M1_INIT, table);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.CBK_M1_SEQ_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));

			// intervals 300 and 5, types, columns, rows, buttons, states
			Send(nav, INIT_CMD.CBK_M1_SEQ_INIT, new byte[] { 0x2C, 1, 5, 0, 0, 0, 4, 4, 2, 2, 0, 0, 1, 0 });

			ComboKey k = nav.cbkProg.key[1];
			Assert.Equal(2, nav.cbkProg.key_cnt);
			Assert.True(k.IsActived);
			Assert.Equal(0x10u, k.trig_key[5]);
			Assert.Equal(new uint[] { 300, 5 }, k.prog.interval);
			Assert.Equal(new byte[] { 4, 4 }, k.prog.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, k.prog.status);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.MB_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void LeavingThePageSendsSaveAndLeave()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DRIVER_ED }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void KnobRingStarRowCarriesItsModeAndSpeed()
		{
			var (nav, dev) = OpenPage();
			nav.mixCircle.star.speed1 = 0x01F4;
			MC_StarViewModel.Instance.PageThread_Proc();
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.MC, 0, (byte)MC_MODE_CMD.STAR, 0xF4, 0x01 }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 6));
		}

		[Fact]
		public void FastConnectReplyHandsTheEqSettingsToTheConnection()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 4;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_STREAM_SPEED] = 0x10;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_LIGHT_SYNC_ACTIVE] = 1;
			FastConnectReply.Send(() => nav.HidRcvProc("m75f", ref d));
			Assert.Equal(4, nav.fastConnList[0].mb_mode);
			Assert.Equal(0x10, nav.fastConnList[0].eq_stream_speed);
			Assert.Equal(1, nav.fastConnList[0].light_sync_state);
		}

		// Loading the setting page runs OPEN.
		[Fact]
		public void SettingPageOpensOnLoad()
		{
			var page = new SettingViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}
	}
}
