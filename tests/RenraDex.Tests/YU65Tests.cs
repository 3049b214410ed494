using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenraDex.Keyboard.YU65;
using Xunit;

namespace RenraDex.Tests
{
	public class YU65Tests
	{
		// A YU65 on the page, its rings empty, as LoadedCmd leaves it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("yu65") { hidDev = dev });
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
				nav.HidRcvProc("yu65", ref d);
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
		public void KeyTableMapsVirtualKeysToPhysicalCells()
		{
			byte row = KeyList.VK_TO_INDEX[0x41, 0], col = KeyList.VK_TO_INDEX[0x41, 1];   // 'A'
			Assert.True(KeyList.IsPhyKey(row, col));
			KeyList.AppToPhyIndex(ref row, ref col);
			Assert.Equal(new byte[] { 2, 1 }, new[] { row, col });
			Assert.False(KeyList.IsPhyKey(0, 2));                                           // F1 row
			Assert.False(KeyList.IsPhyKey(1, 17));                                          // numpad
		}

		[Fact]
		public void DeviceConfigOverTwoPacketsFillsDevCfgAndAsksForTheLayerKeys()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1; cfg[2] = 200; cfg[8] = 0x34; cfg[9] = 0x12; cfg[15] = 7;

			Send(nav, INIT_CMD.DEV_INIT, cfg);

			Assert.Equal(1, nav.devCfg.keyMemNum);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(0x1234, nav.devCfg.meArgbSpeed);
			Assert.Equal(7, nav.devCfg.multiPlexConfig3);
			Assert.Equal(new byte[] { 8, 0, (byte)INIT_CMD.LAYER_KEY_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
		}

		[Fact]
		public void KeyTableAndItsMacroStepsRebuildTheProgrammedKey()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(KeyStruct));
			var table = new byte[8 + 5 * 15 * size];
			table[4] = 2;                                   // allStep
			int k = 8 + (2 * 15 + 3) * size;                // row 2, col 3
			table[k] = (byte)KEY_MODE.PROG;
			table[k + 16] = 2;                              // prog.step
			table[k + 18] = 1;                              // prog.isRoll
			int m = 8 + (1 * 15 + 5) * size;
			table[m + 2] = 1; table[m + 3] = 4;             // media
			table[m + 5] = 4; table[m + 6] = 9;             // mod: row 4, col 9

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// two steps: interval, type, column, row, state
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 0, 0, 0, 3, 2, 1, 40, 0, 0, 0, 1, 2, 0, 0 });

			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 0 }, p.keyCol);
			Assert.Equal(new byte[] { 0, 2 }, p.mouseButton);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[1, 5].mod.keyCol);
			Assert.Equal(4, nav.fullKeyProgM1.key[1, 5].media.data);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void ComboKeyTableKeepsTriggersAndAnEmptyOneSkipsTheSteps()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(CBKStruct));
			var table = new byte[8 + 32 * size];
			table[7] = 1;                                   // key_cnt
			int c = 8 + 31 * size;
			table[c] = 1; table[c + 1] = (byte)KEY_MODE.MEDIA;
			table[c + 4] = 0x05;                            // trig row 0

			Send(nav, INIT_CMD.CBK_M1_INIT, table);

			Assert.Equal(1, nav.cbkProg.key_cnt);
			Assert.True(nav.cbkProg.key[31].IsActived);
			Assert.Equal(KEY_MODE.MEDIA, nav.cbkProg.key[31].mode);
			Assert.Equal(5u, nav.cbkProg.key[31].trig_key[0]);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void PagePassSendsTheDeviceConfigRow()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.keyMemNum = 1; nav.devCfg.bright = 3; nav.devCfg.meArgbSpeed = 0x0102;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 12);
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DEV, 0, 1, 3 }, new[] { row[0], row[1], row[2], row[3], row[4] });
			Assert.Equal(new byte[] { 2, 1 }, new[] { row[10], row[11] });
		}

		[Fact]
		public void LeavingThePageSendsTheDriverClose()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xF2 }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void FastConnectReplyFillsTheConnectionsEqState()
		{
			var fc = new FastConn("x");
			var f = new byte[20];
			f[2] = 0x10; f[4] = 6; f[10] = 0xFE; f[16] = 3; f[17] = 1;
			NavigationViewModel.FastConnState(fc, f);
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(6, fc.mb_mode);
			Assert.Equal(-2, fc.main_gain);
			Assert.Equal(3, fc.spec_gain[5]);
			Assert.Equal(1, fc.light_sync_state);
		}

		[Fact]
		public void CollectDropsAPacketBeyondTheBuffer()
		{
			var buf = new byte[12];
			var d = Reply(INIT_CMD.DEV_INIT, 3, 2, new byte[12], 0);
			Assert.False(InitReply.Collect(buf, d));
			d = Reply(INIT_CMD.DEV_INIT, 1, 1, new byte[] { 9 }, 0);
			Assert.True(InitReply.Collect(buf, d));
			Assert.Equal(9, buf[0]);
		}

		[Fact]
		public void ComboKeyCloneKeepsTheComboModeFlag()
		{
			var key = new ComboKey { isComboMode = 1 };
			Assert.Equal(1, key.Clone().isComboMode);
		}

		[Fact]
		public void SettingNaviEnabledNotifiesItsOwnName()
		{
			var page = new SettingViewModel();
			string name = null;
			page.PropertyChanged += (s, e) => name = e.PropertyName;
			page.IsNaviEnabled = false;
			Assert.Equal("IsNaviEnabled", name);
		}

		// Each bottom-row letter and punctuation key, looked up through the key-code table, shows its own label.
		[Fact]
		public void BottomRowKeysShowTheirOwnLabels()
		{
			foreach (var (vk, label) in new[] { (0x5A, "Z"), (0x58, "X"), (0x43, "C"), (0x56, "V"), (0x42, "B"), (0x4E, "N"), (0x4D, "M"), (0xBC, ","), (0xBE, "."), (0xBF, "/") })
				Assert.Equal(label, KeyList.keyStr[KeyList.VK_TO_INDEX[vk, 0], KeyList.VK_TO_INDEX[vk, 1]]);
		}
	}
}
