using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.XKL68;
using Xunit;

namespace RenraDex.Tests
{
	public class XKL68Tests
	{
		// An XKL68 on the page, its rings empty, as the scan and LoadedCmd leave it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("xkl68") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// The device's init reply in 20-byte reports: report id, 08 00 <stage>, count, number, last length, data.
		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = new byte[21];
				d[1] = 8;
				d[3] = (byte)stage;
				d[4] = (byte)all; d[5] = (byte)(all >> 8);
				d[6] = (byte)n; d[7] = (byte)(n >> 8);
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("xkl68", ref d);
			}
		}

		static byte LastAsked(USBLib.UsbDevice dev) => dev.sendBuf.data[dev.sendBuf.writeAddr - 1, 2];

		[Fact]
		public void LayerKeysAskForTheKeyMemory_WhoseTableAndMacroStepsRebuildTheKey_ThenTheComboKeys()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.LAYER_KEY_INIT, new byte[4 * Marshal.SizeOf(typeof(layer_key_t))]);
			Assert.Equal((byte)INIT_CMD.KEY_M1_CRC_INIT, LastAsked(dev));
			int size = Marshal.SizeOf(typeof(KeyStruct));
			var table = new byte[8 + 5 * 16 * size];
			table[4] = 2;                                   // allStep
			int k = 8 + (2 * 16 + 3) * size;                // row 2, col 3
			table[k] = (byte)KEY_MODE.PROG;
			table[k + 16] = 2;                              // prog.step
			table[k + 18] = 1;                              // prog.isRoll
			int m = 8 + (4 * 16 + 15) * size;               // row 4, col 15
			table[m + 3] = 4;                               // media data
			table[m + 5] = 4; table[m + 6] = 9;             // mod: row 4, col 9
			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastAsked(dev));
			// two steps: interval, type, column (or mouse button), row, state
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 0, 0, 0, 3, 2, 1, 40, 0, 0, 0, 1, 2, 0, 0 });
			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 0 }, p.keyCol);
			Assert.Equal(new byte[] { 0, 2 }, p.mouseButton);
			Assert.Equal(new byte[] { 1, 0 }, p.status);
			Assert.Equal(1, p.isRoll);
			Assert.Equal(9, nav.fullKeyProgM1.key[4, 15].mod.keyCol);
			Assert.Equal(4, nav.fullKeyProgM1.key[4, 15].media.data);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastAsked(dev));

			size = Marshal.SizeOf(typeof(CBKStruct));
			table = new byte[8 + 32 * size];
			table[4] = 1; table[7] = 1;                     // allStep, key_cnt
			int c = 8 + 31 * size;
			table[c] = 1; table[c + 1] = (byte)KEY_MODE.PROG;
			table[c + 4] = 0x05;                            // trig row 0
			table[c + 36] = 1;                              // prog.step
			Send(nav, INIT_CMD.CBK_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.CBK_M1_SEQ_INIT, LastAsked(dev));
			Send(nav, INIT_CMD.CBK_M1_SEQ_INIT, new byte[] { 10, 0, 0, 0, 0, 7, 3, 1 });
			ComboKey ck = nav.cbkProg.key[31];
			Assert.True(ck.IsActived);
			Assert.Equal(5u, ck.trig_key[0]);
			Assert.Equal(new byte[] { 7 }, ck.prog.keyCol);
			Assert.Equal(new byte[] { 3 }, ck.prog.keyRow);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastAsked(dev));
		}

		[Fact]
		public void KeyTable_PlacesKeysOnTheAppGrid()
		{
			Assert.Equal(3, KeyList.VK_TO_INDEX[65, 0]);   // A
			Assert.Equal(1, KeyList.VK_TO_INDEX[65, 1]);
			Assert.False(KeyList.IsPhyKey(0, 1));          // the F-row exists only on the app grid
			Assert.True(KeyList.IsPhyKey(3, 1));
			byte row = 3, col = 12;
			KeyList.EnterDetected(0x10D, ref row, ref col);
			Assert.Equal((4, 20), (row, col));
		}

		[Fact]
		public void InitDevReply_OverTwoPackets_FillsDevCfgAndAsksForG24()
		{
			var (nav, dev) = OpenPage();
			var cfg = new byte[16];
			cfg[1] = 1;     // keyMemNum
			cfg[2] = 200;   // bright
			cfg[7] = 9;     // keyDelay
			cfg[15] = 0x08; // multiPlexConfig3: dynamic bright
			Send(nav, INIT_CMD.DEV_INIT, cfg);
			Assert.Equal(200, nav.devCfg.bright);
			Assert.Equal(9, nav.KeyDelay);
			Assert.True(nav.DynBright);
			Assert.Equal((byte)INIT_CMD.G24_INIT, dev.sendBuf.data[dev.sendBuf.writeAddr - 1, 2]);
		}

		[Fact]
		public void InitReply_RejectsPackNumberZeroAndOversizeLastPack()
		{
			var buf = new byte[32];
			var p = new byte[20];
			p[3] = 1; p[5] = 0;
			Assert.False(InitReply.Collect(buf, p));
			p[5] = 1; p[7] = 13;
			Assert.False(InitReply.Collect(buf, p));
		}

		[Fact]
		public void InitEnd_PicksKeyMemoryAndLeavesInit()
		{
			var (nav, dev) = OpenPage();
			nav.fullKeyProgM1 = new FullKeyProg();
			nav.fullKeyProgM2 = new FullKeyProg();
			nav.devCfg.keyMemNum = 1;
			var d = new byte[21];
			d[1] = 8; d[3] = (byte)INIT_CMD.INIT_END;
			nav.HidRcvProc("xkl68", ref d);
			Assert.Same(nav.fullKeyProgM2, nav.fullKeyProg);
			Assert.Equal(USBLib.UsbDevice.Mode.NORMAL, dev.ConnMode);
		}

		[Fact]
		public void DeviceConfigRow_CarriesDevCfg()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.bright = 77;
			nav.devCfg.meArgbSpeed = 0x1234;
			nav.IsWinLock = true;
			nav.PageThread_Proc();
			Assert.Equal(new byte[] { 8, 2 }, new[] { dev.naviSendBuf.data[0, 0], dev.naviSendBuf.data[0, 1] });
			Assert.Equal(77, dev.naviSendBuf.data[0, 4]);
			Assert.Equal(0x34, dev.naviSendBuf.data[0, 10]);
			Assert.Equal(0x12, dev.naviSendBuf.data[0, 11]);
			Assert.Equal(0x40, dev.naviSendBuf.data[0, 16]);
		}

		[Fact]
		public void SaveOnLeave_FactoryReset_AndIap_SendTheirCommands()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			nav.IAP_MODE_CMD();
			typeof(NavigationViewModel).GetMethod("FACTORY_RESET_CMD", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nav, null);
			Assert.Equal(0xF2, dev.naviSendBuf.data[0, 1]);
			Assert.Equal(221, dev.naviSendBuf.data[1, 1]);
			Assert.Equal(204, dev.naviSendBuf.data[2, 1]);
		}

		[Fact]
		public void FastConnReport_SetsEqStateOfThatDevice()
		{
			var (nav, dev) = OpenPage();
			var d = new byte[21];
			d[1] = (byte)HEAD_CMD.FAST_CONN;
			d[1 + 2] = 0x10;  // low power
			d[1 + 4] = 3;     // MB mode
			d[1 + 10] = 0xFE; // main gain -2
			d[1 + 17] = 1;
			FastConnectReply.Send(() => nav.HidRcvProc("xkl68", ref d));
			var fc = nav.fastConnList[0];
			Assert.Equal(1, fc.is_low_power);
			Assert.Equal(3, fc.mb_mode);
			Assert.Equal(-2, fc.main_gain);
			Assert.Equal(USBLib.UsbDevice.Mode.FAST_CONN, dev.ConnMode);
		}

		// A combo binding in combo mode keeps that mode in its copy.
		[Fact]
		public void ComboKeyCloneKeepsComboMode()
		{
			var ck = new ComboKey { isComboMode = 1 };
			Assert.Equal(1, ck.Clone().isComboMode);
		}

		// Enter sits after the empty (3, 12), PrtSc and PgUp above Del and PgDn, as in MC65, Home in column 16 and not on Up; each code shows its own caption.
		[Fact]
		public void EnterPrintScreenPageUpAndHomeCodesGiveTheirOwnLabels()
		{
			foreach (var (vk, row, col, caption) in new[] { (0x0D, 3, 13, 19574), (0x2C, 1, 14, 35368), (0x21, 1, 15, 19190), (0x24, 1, 16, 19630) })
			{
				Assert.Equal(new[] { (byte)row, (byte)col }, new[] { KeyList.VK_TO_INDEX[vk, 0], KeyList.VK_TO_INDEX[vk, 1] });
				Assert.Equal(EncodedStrings.Get(caption), KeyList.keyStr[row, col]);
			}
		}

		// Change notices name the properties the pages bind.
		[Fact]
		public void AboutAndSettingNoticesNameTheirProperties()
		{
			var notices = new List<string>();
			var about = new AboutViewModel();
			about.PropertyChanged += (s, e) => notices.Add(e.PropertyName);
			about.Bat_Level = "77";
			about.Group_Num = 1;
			about.Group_Num2 = 2;
			about.Group_Num3 = 3;
			var setting = new SettingViewModel();
			setting.PropertyChanged += (s, e) => notices.Add(e.PropertyName);
			setting.IsNaviEnabled = false;
			Assert.Equal(new[] { "Bat_Level", "Group_Num", "Group_Num2", "Group_Num3", "IsNaviEnabled" }, notices);
		}
	}
}
