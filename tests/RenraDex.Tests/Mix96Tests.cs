using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Threading;
using RenraDex.Keyboard.Mix96;
using Xunit;

namespace RenraDex.Tests
{
	public class Mix96Tests
	{
		// A Mix96 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("mix96") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet: report id, 08 00 <stage>, count, number, length, 12 bytes.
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
				nav.HidRcvProc("mix96", ref d);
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
			cfg[1] = 1; cfg[2] = 200; cfg[7] = 3; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.Equal(3, nav.KeyDelay);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(KeyStruct));
			var table = new byte[8 + 6 * 18 * size];
			table[4] = 2;                                   // allStep
			int k = 8 + (5 * 18 + 17) * size;               // last row, last column
			table[k] = (byte)KEY_MODE.PROG;
			table[k + 16] = 2;                              // prog.step
			table[k + 18] = 1;                              // prog.isRoll
			int m = 8 + (1 * 18 + 5) * size;                // row 1, col 5
			table[m + 2] = 0x01; table[m + 3] = 0x40;       // media index, data
			table[m + 5] = 4; table[m + 6] = 9;             // mod: to row 4, col 9

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[5, 17].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 3 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(4, nav.fullKeyProgM1.key[1, 5].mod.keyRow);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal(0x40, nav.fullKeyProgM1.key[1, 5].media.data);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void ComboTableReadsSixTriggerRowsPerKey()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(CBKStructR6));
			var table = new byte[8 + 2 * size];
			table[7] = 2;                                   // key_cnt
			int c = 8 + size;                               // second key
			table[c] = 1; table[c + 1] = (byte)KEY_MODE.MEDIA;
			table[c + 4 + 5 * 4] = 0x80;                    // trig_key_row5

			Send(nav, INIT_CMD.CBK_M1_INIT, table);

			Assert.Equal(2, nav.cbkProg.key_cnt);
			Assert.Equal(KEY_MODE.MEDIA, nav.cbkProg.key[1].mode);
			Assert.Equal(0x80u, nav.cbkProg.key[1].trig_key[5]);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void PacketOutOfRangeIsDroppedAndTheChainWaits()
		{
			var (nav, dev) = OpenPage();
			var d = Reply(INIT_CMD.DEV_INIT, 1, 0, new byte[12], 0);   // packet number 0
			nav.HidRcvProc("mix96", ref d);
			Assert.Equal(0, dev.sendBuf.writeAddr);
		}

		[Fact]
		public void DeviceConfigRowCarriesTheSettingsAtTheirOffsets()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 0x80; nav.devCfg.keyDelay = 5; nav.devCfg.meArgbSpeed = 0x0102; nav.devCfg.multiPlexConfig3 = 9;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 18);
			Assert.Equal(new byte[] { 8, 2 }, new[] { row[0], row[1] });
			Assert.Equal(0x80, row[4]);
			Assert.Equal(5, row[9]);
			Assert.Equal(new byte[] { 2, 1 }, new[] { row[10], row[11] });
			Assert.Equal(9, row[17]);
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
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 1;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_MAIN_GAIN] = 0xFE;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 3;

			FastConnectReply.Send(() => nav.HidRcvProc("mix96", ref d));

			FastConn fc = nav.fastConnList[0];
			Assert.Equal(1, fc.mb_mode);
			Assert.Equal(-2, fc.main_gain);
			Assert.Equal(3, fc.spec_gain[5]);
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
		}

		// The roll page sends the roll's own direction (as the device's init reply stored it) and a new
		// direction set there leaves the ladder's untouched.
		[Fact]
		public void RollPageSendsAndSetsTheRollsOwnDirection()
		{
			var (nav, dev) = OpenPage();
			nav.mixButtom.roll.dir = 2;
			nav.mixButtom.ladder.dir = 0;
			var roll = new MB_RollViewModel();

			roll.PageThread_Proc();
			Assert.Equal(2, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 4)[3]);

			roll.Dir = 1;
			Assert.Equal(1, nav.mixButtom.roll.dir);
			Assert.Equal(0, nav.mixButtom.ladder.dir);
		}

		// Stream and wind send and set their own stored directions; the ladder's stays as it was.
		[Fact]
		public void StreamAndWindPagesSendAndSetTheirOwnDirections()
		{
			var (nav, dev) = OpenPage();
			nav.mixButtom.ladder.dir = 3;
			nav.mixButtom.stream.dir = 1;
			nav.mixButtom.wind.dir = 2;
			var stream = new MB_StreamViewModel();
			var wind = new MB_WindViewModel();
			stream.PageThread_Proc();
			Assert.Equal(1, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 4)[3]);
			wind.PageThread_Proc();
			Assert.Equal(2, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 4)[3]);
			stream.Dir = 0;
			wind.Dir = 1;
			Assert.Equal(new byte[] { 3, 0, 1 }, new[] { nav.mixButtom.ladder.dir, nav.mixButtom.stream.dir, nav.mixButtom.wind.dir });
		}
	}
}
