using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RenraDex.Keyboard.ID68;
using Xunit;

namespace RenraDex.Tests
{
	public class ID68Tests
	{
		// An ID68 on the page, its rings empty, as LoadedCmd leaves it.
		static (NavigationViewModel nav, USBLib.UsbDevice dev) OpenPage()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.sendBuf.data = new byte[512, 20];
			dev.naviSendBuf.data = new byte[8, 20];
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new ManualResetEvent(false));
			var nav = NavigationViewModel.Instance = new NavigationViewModel();
			nav.fastConnList.Add(new FastConn("id68") { hidDev = dev });
			nav.conn_index = 0;
			return (nav, dev);
		}

		// One init reply packet: report id, 08 00 <stage>, count, number, length, 12 bytes.
		static void Send(NavigationViewModel nav, INIT_CMD stage, byte[] payload)
		{
			int all = (payload.Length + 11) / 12;
			for (int n = 1; n <= all; n++)
			{
				var d = new byte[21];
				d[1] = 8; d[3] = (byte)stage;
				d[4] = (byte)all; d[5] = (byte)(all >> 8); d[6] = (byte)n; d[7] = (byte)(n >> 8);
				int len = Math.Min(12, payload.Length - (n - 1) * 12);
				d[8] = (byte)len;
				Array.Copy(payload, (n - 1) * 12, d, 9, len);
				nav.HidRcvProc("id68", ref d);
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
		public void KeyTableMapsAVirtualKeyToItsLabelledPhysicalCell()
		{
			byte row = KeyList.VK_TO_INDEX[0x41, 0], col = KeyList.VK_TO_INDEX[0x41, 1];   // 'A'
			Assert.Contains("A", KeyList.keyStr[row, col]);
			Assert.True(KeyList.IsPhyKey(row, col));
			KeyList.AppToPhyIndex(ref row, ref col);
			Assert.Equal(new byte[] { 2, 1 }, new[] { row, col });
			Assert.False(KeyList.IsPhyKey(0, 2));                                           // F1 row
		}

		[Fact]
		public void StartAsksTheDeviceForItsInfo()
		{
			var (nav, dev) = OpenPage();
			Send(nav, INIT_CMD.INIT_START, new byte[1]);
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DRIVER_INIT, (byte)INIT_CMD.INFO_INIT }, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3));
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
			Assert.Equal((byte)INIT_CMD.LAYER_KEY_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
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

			Send(nav, INIT_CMD.KEY_M1_INIT, table);
			Assert.Equal((byte)INIT_CMD.KEY_M1_SEQ_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);

			// two steps: interval, type, column, row, state
			Send(nav, INIT_CMD.KEY_M1_SEQ_INIT, new byte[] { 0x2C, 1, 0, 0, 0, 3, 2, 1, 40, 0, 0, 0, 1, 2, 0, 0 });

			ProgKey p = nav.fullKeyProgM1.key[2, 3].prog;
			Assert.Equal(new uint[] { 300, 40 }, p.interval);
			Assert.Equal(new byte[] { 3, 0 }, p.keyCol);
			Assert.Equal(new byte[] { 0, 2 }, p.mouseButton);
			Assert.Equal((byte)INIT_CMD.KEY_M2_CRC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void ComboKeyTableWithoutStepsGoesOnToTheLighting()
		{
			var (nav, dev) = OpenPage();
			int size = Marshal.SizeOf(typeof(CBKStruct));
			var table = new byte[8 + 32 * size];
			table[7] = 1;                                   // key_cnt
			int c = 8 + 31 * size;
			table[c] = 1; table[c + 1] = (byte)KEY_MODE.MEDIA;
			table[c + 4] = 0x05;                            // trig row 0

			Send(nav, INIT_CMD.CBK_M1_INIT, table);

			Assert.Equal(KEY_MODE.MEDIA, nav.cbkProg.key[31].mode);
			Assert.Equal(5u, nav.cbkProg.key[31].trig_key[0]);
			Assert.Equal((byte)INIT_CMD.MB_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void LedGridReplyFillsMixTopAndAsksForTheCircleLighting()
		{
			var (nav, dev) = OpenPage();
			var grid = new byte[15 * 5 * Marshal.SizeOf(typeof(MT_Led))];
			int at = (14 * 5 + 4) * Marshal.SizeOf(typeof(MT_Led));   // led[14, 4]
			grid[at] = 1; grid[at + 1] = 2; grid[at + 3] = 0xAB;

			Send(nav, INIT_CMD.MT_INIT, grid);

			Assert.Equal(1, nav.mixTop.led[14, 4].actived);
			Assert.Equal(2, nav.mixTop.led[14, 4].mode);
			Assert.Equal(0xAB, nav.mixTop.led[14, 4].normally.r);
			Assert.Equal((byte)INIT_CMD.MC_INIT, LastRow(dev.sendBuf.data, dev.sendBuf.writeAddr, 3)[2]);
		}

		[Fact]
		public void PagePassSendsTheDeviceConfigRow()
		{
			var (nav, dev) = OpenPage();
			nav.devCfg.keyMemNum = 1; nav.devCfg.bright = 3; nav.devCfg.keyDelay = 9;

			nav.PageThread_Proc();

			var row = LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 12);
			Assert.Equal(new byte[] { 8, (byte)MASTER_CMD.DEV, 0, 1, 3 }, new[] { row[0], row[1], row[2], row[3], row[4] });
			Assert.Equal(9, row[9]);
		}

		[Fact]
		public void LeavingThePageSendsTheSaveEnd()
		{
			var (nav, dev) = OpenPage();
			nav.NAVI_OFF_SAVE_CMD();
			Assert.Equal(new byte[] { 8, 0xFE }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void IapModeSendsItsCommand()
		{
			var (nav, dev) = OpenPage();
			nav.IAP_MODE_CMD();
			Assert.Equal(new byte[] { 8, 0xDD }, LastRow(dev.naviSendBuf.data, dev.naviSendBuf.writeAddr, 2));
		}

		[Fact]
		public void BatteryReplyReachesTheAboutPage()
		{
			var (nav, _) = OpenPage();
			var d = new byte[21];
			d[2] = (byte)MASTER_CMD.BAT; d[3] = 77;
			nav.HidRcvProc("id68", ref d);
			Assert.Equal("77", AboutViewModel.Instance.Bat_Level);
		}

		// Loading the FPS page runs OPEN, as its Eq and Breath pages do.
		[Fact]
		public void FpsPageOpensOnLoad()
		{
			var page = new MB_FpsViewModel();
			page.LoadedCmd.Execute(null);
			Assert.True(page.IsEnabled);
		}

		// A fresh combo entry has no mod, prog or media; its copy keeps them null.
		[Fact]
		public void FreshComboKeyClones()
		{
			var key = new ComboKey();
			key.trig_key[1] = 6;
			var copy = key.Clone();
			Assert.Equal(6u, copy.trig_key[1]);
			Assert.Null(copy.mod);
		}

		// Each bottom-row letter and punctuation key, looked up through the key-code table, shows its own label.
		[Fact]
		public void BottomRowKeysShowTheirOwnLabels()
		{
			foreach (var (vk, label) in new[] { (0x5A, "Z"), (0x58, "X"), (0x43, "C"), (0x56, "V"), (0x42, "B"), (0x4E, "N"), (0x4D, "M"), (0xBC, ","), (0xBE, "."), (0xBF, "/") })
				Assert.Equal("\r\n" + label, KeyList.keyStr[KeyList.VK_TO_INDEX[vk, 0], KeyList.VK_TO_INDEX[vk, 1]]);
		}
	}
}
