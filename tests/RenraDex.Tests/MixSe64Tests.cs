using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.MixSe64;
using Xunit;

namespace RenraDex.Tests
{
	public class MixSe64Tests
	{
		// A MixSe64 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("mixse64") { hidDev = dev });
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
				nav.HidRcvProc("mixse64", ref d);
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
		public void AKeyCodeFindsItsKeyOnTheBoard()
		{
			byte row = KeyList.VK_TO_INDEX[0x41, 0], col = KeyList.VK_TO_INDEX[0x41, 1];
			Assert.Equal("A", KeyList.keyStr[row, col]);
			Assert.True(KeyList.IsPhyKey(row, col));
			KeyList.AppToPhyIndex(ref row, ref col);
			Assert.Equal(new byte[] { 2, 1 }, new[] { row, col });
		}

		[Fact]
		public void RightCtrlFindsItsKeyOnTheBoard()
		{
			byte row = KeyList.VK_TO_INDEX[0xA3, 0], col = KeyList.VK_TO_INDEX[0xA3, 1];
			Assert.Equal(new byte[] { 5, 10 }, new[] { row, col });
			Assert.Equal("Ctrl", KeyList.keyStr[row, col]);
			Assert.True(KeyList.IsPhyKey(row, col));
		}

		[Fact]
		public void CodesOffTheBoardAreNoKeys()
		{
			Assert.False(KeyList.IsPhyKey(KeyList.VK_TO_INDEX[0x0A, 0], KeyList.VK_TO_INDEX[0x0A, 1]));
			Assert.False(KeyList.IsPhyKey(0, 2));          // the F-row of the table
			Assert.False(KeyList.IsPhyKey(2, 14));         // the navigation block
		}

		[Fact]
		public void DeviceConfigSpreadOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[6] = 0x14; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 1;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.Bright);
			Assert.True(nav.MixEnterActived && nav.MixEnterEntire && !nav.MixTopActived);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.True(nav.FnAltSwap);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int keySize = InitReply.Size<KeyStruct>();
			var table = new byte[8 + 5 * 14 * keySize];
			table[4] = 2;                                   // allStep
			int k = 8 + (2 * 14 + 3) * keySize;             // row 2, col 3 (D)
			table[k] = (byte)KEY_MODE.PROG;
			table[k + keySize - 6] = 2;                     // prog.step
			table[k + keySize - 4] = 1;                     // prog.isRoll
			int m = 8 + (1 * 14 + 5) * keySize;             // row 1, col 5
			table[m + 2] = 0x2A;                            // media index
			table[m + 5] = 4; table[m + 6] = 9;             // mod: to row 4, col 9

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// intervals 300, 40; types; columns; rows; buttons; states
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 40, 0, 0, 0, 3, 3, 2, 2, 0, 0, 1, 0 });

			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 3 }, p.keyCol);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal(0x2A, nav.fullKeyProgM1.key[1, 5].media.index);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void ComboTableGivesEachComboItsTriggerRowsAndMode()
		{
			var (nav, dev) = OpenPage();
			int size = InitReply.Size<CBKStruct>();
			var table = new byte[8 + 2 * size];
			table[7] = 2;                                   // key_cnt
			int c = 8 + size;                               // the second combo
			table[c] = 1;                                   // is_actived
			table[c + 1] = (byte)KEY_MODE.MEDIA;
			table[c + 2] = 0x11;                            // media index
			table[c + 8] = 0x05;                            // trig_key_row1

			Send(nav, INIT_CMD.CBK_M1_INIT, table);

			ComboKey k = nav.cbkProg.key[1];
			Assert.Equal(2, nav.cbkProg.key_cnt);
			Assert.Equal(KEY_MODE.MEDIA, k.mode);
			Assert.Equal(0x11, k.media.index);
			Assert.Equal(new uint[] { 0, 5, 0, 0, 0 }, k.trig_key);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void MixEnterTableKeepsItsHeaderApartFromTheCells()
		{
			var (nav, _) = OpenPage();
			int size = InitReply.Size<ME_KeyStruct>();
			var table = new byte[12 + 14 * 5 * size];
			table[6] = 1; table[8] = 0xFF;                  // entire mode, R
			int c = 12 + (13 * 5 + 4) * size;               // last cell
			table[c + 1] = 2; table[c + 5] = 0x80;          // mode, r

			Send(nav, INIT_CMD.ME_INIT, table);

			Assert.Equal(1, nav.mixEnter.entireMode);
			Assert.Equal(0xFF, nav.mixEnter.entireR);
			Assert.Equal(2, nav.mixEnter.key[13, 4].mode);
			Assert.Equal(0x80, nav.mixEnter.key[13, 4].r);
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
			nav.KeyDelay = 7;
			nav.SleepTime = 3;
			SettingViewModel.Instance.PageCmd_Execute("PWM");

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 18);
			Assert.Equal(8, row[(int)DEV_INDEX.PACK_HEAD]);
			Assert.Equal((byte)MASTER_CMD.DEV, row[(int)DEV_INDEX.MASTER]);
			Assert.Equal(90, row[(int)DEV_INDEX.BRIGHT]);
			Assert.Equal(3, row[(int)DEV_INDEX.LIGHT_MODE]);
			Assert.Equal(8, row[(int)DEV_INDEX.MULTIPLEX_CONFIG]);
			Assert.Equal(7, row[(int)DEV_INDEX.KEY_DELAY]);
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
		public void FastConnectReplyHandsTheEqSettingsToTheConnection()
		{
			var (nav, _) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_DEV_MODE] = 0x10;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_MB_MODE] = 1;
			d[1 + (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + 5] = 0xFF;

			FastConnectReply.Send(() => nav.HidRcvProc("mixse64", ref d));

			FastConn fc = nav.fastConnList[0];
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(1, fc.mb_mode);
			Assert.Equal(-1, fc.spec_gain[5]);
		}
	}
}
